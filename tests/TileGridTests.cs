using Assets.Scripts.Domain;
using UnityEngine;
using Xunit;

public class TileGridTests
{
    [Fact]
    public void WorldPointsMapToTheirCellAndOutsidePointsToNone()
    {
        var grid = new TileGrid(4, 3, new Vector3(-2, -1), (x, y) => new Tile("earth_1", x, y), false);

        Assert.Equal((0, 0), (grid.GetTile(new Vector3(-2f, -1f)).X, grid.GetTile(new Vector3(-2f, -1f)).Y));
        Assert.Equal((3, 2), (grid.GetTile(new Vector3(1.9f, 1.9f)).X, grid.GetTile(new Vector3(1.9f, 1.9f)).Y));
        Assert.Null(grid.GetTile(new Vector3(-2.1f, 0)));
        Assert.Null(grid.GetTile(new Vector3(2f, 0)));
        Assert.Null(grid.GetTile(4, 0));
        Assert.Null(grid.GetTile(0, -1));
    }
}
