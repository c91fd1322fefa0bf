/*
 * Shows the player's resources: ResourceRowUI pairs an item sprite with a number, ResourceSliderUI
 * shows a fill ratio, and ResourcesUI binds both to a GameContext. SetupResourcesUI matches each
 * mineral from context.GetMinerals() with the serialized row at the same index and caches rows by
 * type. It then subscribes handlers so mineral rows, the root count and the water bar redraw on
 * each change. Each call adds a new set of handlers.
 */
using Assets.Scripts.Domain;
using Assets.Scripts.Domain.TileItems;
using Assets.Scripts.Utils;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.MonoBehaviours.UI
{
    public class ResourceRowUI : MonoBehaviour
    {
        [SerializeField] Image resourceSpriteRenderer;
        [SerializeField] TMP_Text resourceQuantityText;

        public void Setup(string spriteName, int initialQuantity)
        {
            resourceSpriteRenderer.sprite = ResourcesUtils.GetItemSprite(spriteName);
            resourceQuantityText.text = initialQuantity.ToString();
        }

        public void RefreshText(int quantity)
        {
            resourceQuantityText.text = quantity.ToString();
        }
    }

    public class ResourceSliderUI : MonoBehaviour
    {
        [SerializeField] Image resourceSlider;

        public void Setup(int initialQuantity, float initialMaxQuantity)
        {
            // Dividing the int by the float yields a float ratio, so 3 of 10 fills 0.3 rather than
            // truncating to 0.
            resourceSlider.fillAmount = initialQuantity / initialMaxQuantity;
        }

        public void RefreshUI(int newQuantity, float newMaxQuantity)
        {
            resourceSlider.fillAmount = newQuantity / newMaxQuantity;
        }
    }

    public class ResourcesUI : MonoBehaviour
    {
        [SerializeField] private ResourceRowUI rootResourcesUI;
        /// <summary>
        /// Must hold at least as many rows as GetMinerals returns, in the same order.
        /// </summary>
        [SerializeField] private List<ResourceRowUI> mineralsResourcesUI = new List<ResourceRowUI>();

        [SerializeField] private ResourceSliderUI waterResourceUI;

        Dictionary<MineralType, ResourceRowUI> mineralsResourceCache;

        public void SetupResourcesUI(GameContext context)
        {
            mineralsResourceCache = new Dictionary<MineralType, ResourceRowUI>();

            var mineralTypes = context.GetMinerals().ToList();

            for (int i = 0; i < mineralTypes.Count; i++)
            {
                var type = mineralTypes[i];

                mineralsResourcesUI[i].Setup(type.ToString(), context.GetMineralQuantity(mineralTypes[i]));
                mineralsResourceCache[type] = mineralsResourcesUI[i];
            }

            // The lookup expects only types that GetMinerals returned at setup.
            context.OnMineralQuantityChanged += (MineralType type, int quantity) => mineralsResourceCache[type].RefreshText(quantity);


            rootResourcesUI.Setup("rootresource", context.RootNumber);
            context.OnRootNumberChanged += (int changedValue, int newQuantity) => rootResourcesUI.RefreshText(newQuantity);

            waterResourceUI.Setup(context.WaterAmount, context.MaxWaterAmount);
            context.OnWaterAmountChanged += (int changedValue, int newQuantity) =>
            {
                // On a water change the bar's maximum is read from the WaterMaxLevel stat, while a
                // max change passes its new value directly.
                float maxWater = context.PlantBaseStats.GetStat(PlantStat.WaterMaxLevel);
                waterResourceUI.RefreshUI(newQuantity, maxWater);
            };
            context.OnMaxWaterAmountChanged += (int changedValue, int newQuantity) => waterResourceUI.RefreshUI(context.WaterAmount, newQuantity);
        }
    }
}
