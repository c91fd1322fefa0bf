/*
 * Runs the plant upgrade panel, where minerals are spent to level up plant stats.
 * SetupPlantUpgradesUI stores the GameContext and adds one tab per stat. A tab click opens the
 * panel for that stat: texts are refreshed and one PlantUpgradeRowUI is built for each mineral
 * still short of its requirement. The upgrade button hands every row's chosen amount to
 * PlantUpgradesStore.SpendMinerals, then rebuilds texts and rows. Setup must come before any
 * opening, since every step reads gameContext; OnMenuOpened and OnMenuClosed fire as the container
 * is shown and hidden.
 */
using Assets.Scripts.Domain;
using Assets.Scripts.Domain.TileItems;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Assets.Scripts.MonoBehaviours.UI
{
    public class PlantUpgradeUI : MonoBehaviour
    {
        [SerializeField]
        GameObject globalContainer;

        [SerializeField]
        TMP_Text plantStatField;
        [SerializeField] TMP_Text levelText;
        [SerializeField] TMP_Text descriptionText;

        [SerializeField]
        Button upgradeButton;
        [SerializeField] Button exitButton;

        [Header("Upgrade Row UI"), SerializeField]
        PlantUpgradeRowUI upgradeRowUIPrefab;
        [SerializeField] Transform rowUIContainer;

        [Header("Upgrade Tab UI"), Space, SerializeField]
        UpgradeTabUI upgradeTabUIPrefab;
        [SerializeField] Transform tabUIContainer;

        /// <summary>
        /// Mirrors the rows under rowUIContainer; it is cleared on every rebuild so UpgradeStat
        /// only reads rows that still exist.
        /// </summary>
        List<PlantUpgradeRowUI> upgradeRowUIs = new List<PlantUpgradeRowUI>();

        /// <summary>
        /// Holds the enum's default value until a tab is clicked, so ToggleOpenMenu before that
        /// opens the panel for that default stat.
        /// </summary>
        PlantStat currentStat;

        PlayerInput playerInput;

        public Action OnMenuOpened { get; set; }
        public Action OnMenuClosed { get; set; }

        GameContext gameContext;

        void Awake()
        {
            // Fetched in Awake because OnEnable and OnDisable use it, and Awake runs first; the
            // PlayerInput must sit on this same GameObject.
            playerInput = GetComponent<PlayerInput>();

            exitButton.onClick.AddListener(() => CloseUpgradeUI());
            upgradeButton.onClick.AddListener(() => UpgradeStat());
        }

        private void OnEnable()
        {
            playerInput.enabled = true;
        }
        private void OnDisable()
        {
            playerInput.enabled = false;
        }

        public void ToggleOpenMenu()
        {
            if (globalContainer.activeInHierarchy)
            {
                CloseUpgradeUI();
                return;
            }

            // Passing false skips the same-stat check, so reopening redraws the last shown stat.
            OpenUpgradePanel(currentStat, false);
        }

        public void SetupPlantUpgradesUI(GameContext context)
        {
            this.gameContext = context;

            foreach (PlantStat plantStat in gameContext.PlantBaseStats.GetAllStats())
            {
                UpgradeTabUI upgradeTabUI = Instantiate(upgradeTabUIPrefab, tabUIContainer);
                // Each foreach iteration has its own plantStat, so every tab's lambda opens the
                // stat it was built for.
                upgradeTabUI.Setup(GetStatName(plantStat), () => OpenUpgradePanel(plantStat, true));
            }
        }

        private void OpenUpgradePanel(PlantStat stat, bool checkCurrentStat)
        {
            // Clicking the tab of the stat already shown returns at once, without redrawing or
            // activating the container.
            if (stat == currentStat && checkCurrentStat)
                return;

            currentStat = stat;

            RefreshTexts();
            GenerateUpgradeRowUI();

            upgradeButton.interactable = !gameContext.PlantBaseStats.IsLastLevel(stat);

            globalContainer.SetActive(true);
            OnMenuOpened?.Invoke();
        }

        private void UpgradeStat()
        {
            foreach (PlantUpgradeRowUI row in upgradeRowUIs)
            {
                int currentMineralAmount = row.CurrentMineralAmount;
                MineralType mineralType = row.MineralType;
                // Each row's amount is spent separately, zero included; a row is reset only when
                // its spend reports success.
                if (gameContext.PlantBaseStats.PlantUpgradesStore.SpendMinerals(currentStat, mineralType, currentMineralAmount))
                {
                    row.Reset();
                }
            }

            // Checked after spending, since the spends may have raised the stat to its last level.
            upgradeButton.interactable = !gameContext.PlantBaseStats.IsLastLevel(currentStat);

            RefreshTexts();
            GenerateUpgradeRowUI();
        }

        private void GenerateUpgradeRowUI()
        {
            rowUIContainer.DestroyChildren();
            upgradeRowUIs.Clear();

            foreach (MineralType mineral in gameContext.PlantBaseStats.GetMineralTypes(currentStat))
            {
                int mineralRequired = gameContext.PlantBaseStats.GetMineralRequired(currentStat, mineral);
                // Minerals whose requirement is already met get no row; when all are met the list
                // is empty and an upgrade click spends nothing.
                if (gameContext.PlantBaseStats.PlantUpgradesStore.GetMineralsSpendQuantity(currentStat, mineral) < mineralRequired)
                {
                    PlantUpgradeRowUI row = Instantiate(upgradeRowUIPrefab, rowUIContainer);
                    row.Setup(gameContext, mineral, currentStat);
                    upgradeRowUIs.Add(row);
                }
            }
        }

        private void RefreshTexts()
        {
            plantStatField.text = GetStatName(currentStat);

            float statValue = gameContext.PlantBaseStats.GetStat(currentStat);

            int statLevel = gameContext.PlantBaseStats.GetCurrentStatLevel(currentStat);
            // When no value comes back for the next level, the description ends with the max-level
            // note instead of a next value.
            float? nextStatValue = gameContext.PlantBaseStats.GetStatAtLevel(currentStat, statLevel + 1);
            descriptionText.text = GetStatDescription(currentStat, statValue, nextStatValue);

            int maxLevel = gameContext.PlantBaseStats.GetStatMaxLevel(currentStat);
            // Reads as current over max, for example 2/5.
            levelText.text = $"{statLevel}/{maxLevel}";
        }

        private string GetStatName(PlantStat type)
        {
            switch (type)
            {
                case PlantStat.MiningSpeed:
                    return "Absorption";
                case PlantStat.WaterMaxLevel:
                    return $"Eau";
                case PlantStat.Sight:
                    return $"Vision";
                case PlantStat.Growth:
                    return $"Croissance";
                default:
                    return "Indéfini";
            }
        }

        private string GetStatDescription(PlantStat type, float statValue, float? nextStatValue)
        {
            switch (type)
            {
                case PlantStat.MiningSpeed:
                    return $"Augmente la vitesse d'absorption des racines. Actuellement, les racines produisent à une vitesse de {statValue}." + (nextStatValue.HasValue ? $" Niveau suivant : {nextStatValue.Value}" : " Niveau max atteint.");
                case PlantStat.WaterMaxLevel:
                    return $"Augmente les réserves d'eau de la plante. Actuellement, la plante peut stocker jusqu'à {statValue} eaux." + (nextStatValue.HasValue ? $" Niveau suivant : {nextStatValue.Value}" : " Niveau max atteint.");                
                case PlantStat.Sight:
                    return $"Augmente le champ de vision des nouvelles racines. Actuellement, les racines révèlent jusqu'à {statValue} cases à proximité." + (nextStatValue.HasValue ? $" Niveau suivant : {nextStatValue.Value}" : " Niveau max atteint.");
                case PlantStat.Growth:
                    return $"Augmente immédiatement le nombre de racines de {statValue} supplémentaires." + (nextStatValue.HasValue ? $" Niveau suivant : {nextStatValue.Value}" : " Niveau max atteint.");
                default:
                    return "Indéfini";
            }
        }

        private void CloseUpgradeUI()
        {
            // Only the container is hidden; the component stays enabled, so its PlayerInput stays
            // on.
            globalContainer.SetActive(false);
            OnMenuClosed?.Invoke();
        }
    }
}
