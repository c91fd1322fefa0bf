/*
 * Shows one mineral's name and a spent-over-required count: Setup stores the type and starts the
 * count at 0/required, and Refresh rewrites only the count, so Setup must run first for the name
 * to appear.
 */
using Assets.Scripts.Domain.TileItems;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.MonoBehaviours.UI
{
    public class MineralRequiredRowUI : MonoBehaviour
    {
        [SerializeField] TMP_Text mineralName;
        [SerializeField] TMP_Text mineralQuantity;

        MineralType mineralType;

        public MineralType MineralType => mineralType;

        public void Setup(MineralType mineralType, int mineralRequired)
        {
            this.mineralType = mineralType;

            mineralName.text = mineralType.ToString();
            mineralQuantity.text = $"0/{mineralRequired}";
        }

        public void Refresh(int mineralsSpend, int mineralRequired)
        {
            mineralQuantity.text = $"{mineralsSpend}/{mineralRequired}";
        }
    }
}
