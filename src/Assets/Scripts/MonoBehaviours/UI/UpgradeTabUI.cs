/*
 * Sets a tab's label and adds the given click callback; the listener is added, not replaced, so a
 * second Setup call makes one click run both callbacks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.MonoBehaviours.UI
{
    public class UpgradeTabUI : MonoBehaviour
    {
        [SerializeField] TMP_Text plantStatField;
        [SerializeField] Button tabButton;

        public void Setup(string statName, UnityAction onClick)
        {
            plantStatField.text = statName;
            tabButton.onClick.AddListener(onClick);
        }
    }
}
