/*
 * Empty MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
using Assets.Scripts.Domain;
using Assets.Scripts.Domain.TileItems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TileMenuManager : MonoBehaviour
{


}
