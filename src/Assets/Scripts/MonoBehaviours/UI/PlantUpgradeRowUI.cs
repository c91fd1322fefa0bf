/*
 * Drives one row of the upgrade panel, where the player picks how many units of one mineral to put
 * into one plant stat. The plus and minus buttons move currentUpgradeAmount between zero and the
 * smaller of owned and still-required units. The label shows that choice against what is still
 * required. Setup must run before any click, since every bound and label reads the stored
 * GameContext; the panel then reads CurrentMineralAmount and calls Reset after a successful spend.
 */
using Assets.Scripts.Domain;
using Assets.Scripts.Domain.TileItems;
using Assets.Scripts.Utils;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.MonoBehaviours.UI
{
    public class PlantUpgradeRowUI : MonoBehaviour
    {
        [SerializeField] TMP_Text mineralTypeField;
        [SerializeField] TMP_Text upgradeAmountField;
        [SerializeField] Button decreaseAmountButton;
        [SerializeField] Button increaseAmountButton;
        [SerializeField] Image image;

        int currentUpgradeAmount;
        MineralType mineralType;
        PlantStat plantStat;

        GameContext gameContext;

        public int CurrentMineralAmount => currentUpgradeAmount;
        public MineralType MineralType => mineralType;

        private void Awake()
        {
            decreaseAmountButton.onClick.AddListener(() => DecreaseAmount());
            increaseAmountButton.onClick.AddListener(() => IncreaseAmount());
        }

        public void Setup(GameContext gameContext, MineralType type, PlantStat stat)
        {
            this.gameContext = gameContext;

            mineralType = type;
            plantStat = stat;

            mineralTypeField.text = mineralType.ToString();
            UpdateTextAmount(currentUpgradeAmount);

            image.sprite = ResourcesUtils.GetMineralSprite(mineralType.ToString());
        }

        public void Reset()
        {
            currentUpgradeAmount = 0;

            UpdateTextAmount(currentUpgradeAmount);
        }

        private void IncreaseAmount()
        {
            int mineralQuantity = gameContext.GetMineralQuantity(mineralType);
            int mineralSpendQuantity = gameContext.PlantBaseStats.PlantUpgradesStore.GetMineralsSpendQuantity(plantStat, mineralType);
            int mineralRequired = gameContext.PlantBaseStats.GetMineralRequired(plantStat, mineralType);
            // The upper bound is the smaller of owned and still required; owning 3, needing 8 and
            // having spent 5 caps the choice at 3.
            int minimumMineralQuantity = Mathf.Min(mineralQuantity, mineralRequired - mineralSpendQuantity);

            currentUpgradeAmount++;
            // Clamp with the value as its own minimum only caps from above; with a cap of 3, a
            // fourth click leaves the amount at 3.
            currentUpgradeAmount = Mathf.Clamp(currentUpgradeAmount, currentUpgradeAmount, minimumMineralQuantity);

            UpdateTextAmount(currentUpgradeAmount);
        }

        private void DecreaseAmount()
        {
            currentUpgradeAmount--;
            // Here the value is its own maximum, so only the floor of zero applies and minus at
            // zero stays at zero.
            currentUpgradeAmount = Mathf.Clamp(currentUpgradeAmount, 0, currentUpgradeAmount);

            UpdateTextAmount(currentUpgradeAmount);
        }

        private void UpdateTextAmount(int amount)
        {
            int mineralRequired = gameContext.PlantBaseStats.GetMineralRequired(plantStat, mineralType);
            int mineralSpendQuantity = gameContext.PlantBaseStats.PlantUpgradesStore.GetMineralsSpendQuantity(plantStat, mineralType);

            // With 8 required and 8 spent, a choice of 0 shows a dash; with 5 spent and 2 chosen
            // it shows 2/3.
            if (amount == mineralRequired - mineralSpendQuantity && amount == 0)
            {
                upgradeAmountField.text = "-";
                return;
            }

            upgradeAmountField.text = $"{amount}/{mineralRequired - mineralSpendQuantity}";
        }
    }
}
