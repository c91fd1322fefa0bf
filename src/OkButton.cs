/*
 * On press, finds the GridRenderer and TileRenderer above this button in the hierarchy and asks
 * the grid to grow a root on that tile.
 */
using Assets.Scripts.MonoBehaviours;
using UnityEngine;
using UnityEngine.UI;

public class OkButton : MousableObject2D
{
    private void Start()
    {
        this.MouseDown += () =>
        {
            var gridRenderer = GetComponentInParent<GridRenderer>();
            var tileRenderer = GetComponentInParent<TileRenderer>();
            gridRenderer.GrowRoot(tileRenderer.Tile);
        };
    }
}
