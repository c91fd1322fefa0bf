/*
 * Shows the plant sprite at a level that runs from Setup's starting value up to MaxLevel. Each
 * Upgrade swaps both the plant and hover sprites. The hover sprite's alpha fades in and out
 * through DOTween when the hover methods are called.
 */
using Assets.Scripts.Domain;
using Assets.Scripts.MonoBehaviours;
using Assets.Scripts.Utils;
using DG.Tweening;
using UnityEngine;

public class PlantRenderer : MousableObject2D
{
    [SerializeField]
    private SpriteRenderer plantSpriteRenderer;
    [SerializeField]
    private SpriteRenderer hoverSpriteRenderer;

    public int Level { get; private set; }
    public int MaxLevel { get; private set; }

    private Color originHoverSpriteColor;

    private void Start()
    {
        // Captured once so UnhoverSprite can restore the color set in the inspector.
        originHoverSpriteColor = hoverSpriteRenderer.color;
    }

    /// <summary>
    /// Only stores the numbers; the sprites change on the next Upgrade.
    /// </summary>
    public void Setup(int startingLevel, int maxLevel)
    {
        Level = startingLevel;
        MaxLevel = maxLevel;
    }

    public void Upgrade()
    {
        // Calls at MaxLevel do nothing, so Level never passes MaxLevel.
        if (Level >= MaxLevel)
            return;

        Level++;
        plantSpriteRenderer.sprite = ResourcesUtils.GetPlantSprite(Level);
        hoverSpriteRenderer.sprite = ResourcesUtils.GetPlantSprite(Level);
    }

    public void HoverSprite()
    {
        // Keeps the RGB and only moves the alpha to 0.6, over 0.4 s.
        var targetColor = new Color(originHoverSpriteColor.r, originHoverSpriteColor.g, originHoverSpriteColor.b, .6f);
        hoverSpriteRenderer.DOColor(targetColor, 0.4f);
    }

    public void UnhoverSprite()
    {
        hoverSpriteRenderer.DOColor(originHoverSpriteColor, 0.4f);
    }
}
