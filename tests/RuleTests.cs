/*
 * Unit tests for the game's rules, running mostly on plain domain objects (GameContext,
 * PlantProgression, tile items, Tile and TileGrid) rather than scenes. The last two tests do play
 * through the scene, checking how the upgrade menu and the tile menu apply those rules. The
 * progression either comes from the scene setup or is built from JSON.
 */
using System.Linq;
using Assets.Scripts.Domain;
using Assets.Scripts.Domain.TileItems;
using Assets.Scripts.MonoBehaviours;
using Assets.Scripts.MonoBehaviours.Plants;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Uses the progression table that the game scenes are configured with.
    /// </summary>
    private static PlantProgression Progression() => Scenes.Progression();

    private static PlantProgression Progression(string json)
    {
        // FromJsonOverwrite fills an existing instance, so a ScriptableObject is created first.
        var progression = ScriptableObject.CreateInstance<PlantProgression>();
        JsonUtility.FromJsonOverwrite(json, progression);
        return progression;
    }

    [Fact]
    public void StatLevelsFollowTheMineralsSpentUpToTheLastLevel()
    {
        // The context starts with 10 roots and takes its level rules from the scene progression.
        var context = new GameContext(10, 6, Progression());
        var stats = context.PlantBaseStats;
        context.AddMineralQuantity(MineralType.Esther, 100);
        context.AddMineralQuantity(MineralType.Athalie, 100);
        int levelUps = 0;
        stats.OnLevelUp += (level, stat) => levelUps++;

        stats.PlantUpgradesStore.SpendMinerals(PlantStat.MiningSpeed, MineralType.Esther, 3);
        // Three Esther alone are not enough to leave level 1, so no level-up has fired yet.
        Assert.Equal((1, 0), (stats.GetCurrentStatLevel(PlantStat.MiningSpeed), levelUps));

        stats.PlantUpgradesStore.SpendMinerals(PlantStat.MiningSpeed, MineralType.Athalie, 2);
        // Adding two Athalie reaches level 2, which sets mining speed to 5 and raises roots from
        // 10 to 16.
        Assert.Equal((2, 5f, 16), (stats.GetCurrentStatLevel(PlantStat.MiningSpeed), context.MiningSpeed, context.RootNumber));

        stats.PlantUpgradesStore.SpendMinerals(PlantStat.MiningSpeed, MineralType.Esther, 22);
        stats.PlantUpgradesStore.SpendMinerals(PlantStat.MiningSpeed, MineralType.Athalie, 16);
        Assert.Equal((5, 3), (stats.GetCurrentStatLevel(PlantStat.MiningSpeed), levelUps));
        Assert.True(stats.IsLastLevel(PlantStat.MiningSpeed));
        Assert.Equal(20f, stats.GetStatAtLevel(PlantStat.MiningSpeed, 5));
        // The table ends at level 5, so asking for level 6 gives null rather than a value.
        Assert.Null(stats.GetStatAtLevel(PlantStat.MiningSpeed, 6));

        // Spending past the last level leaves the level, the level-up count and the last-level
        // flag unchanged.
        stats.PlantUpgradesStore.SpendMinerals(PlantStat.MiningSpeed, MineralType.Esther, 27);
        Assert.Equal((5, 3, true), (stats.GetCurrentStatLevel(PlantStat.MiningSpeed), levelUps, stats.IsLastLevel(PlantStat.MiningSpeed)));
    }

    [Fact]
    public void SpendingNeedsTheMineralsInStock()
    {
        var context = new GameContext(10, 6, Progression());
        var store = context.PlantBaseStats.PlantUpgradesStore;
        context.AddMineralQuantity(MineralType.Mithridate, 2);

        // A spend larger than the stock fails and changes neither the stock nor the amount
        // recorded as spent.
        Assert.False(store.SpendMinerals(PlantStat.Growth, MineralType.Mithridate, 3));
        Assert.Equal((2, 0), (context.GetMineralQuantity(MineralType.Mithridate), store.GetMineralsSpendQuantity(PlantStat.Growth)));

        Assert.True(store.SpendMinerals(PlantStat.Growth, MineralType.Mithridate, 2));
        Assert.Equal((0, 2), (context.GetMineralQuantity(MineralType.Mithridate), store.GetMineralsSpendQuantity(PlantStat.Growth)));
    }

    [Fact]
    public void ProgressionClampsLevelsPastTheTableAndGivesZeroForAnUnknownStat()
    {
        // Levels past the end of the table are clamped to the last entry, so level 9 gives the
        // same value as the top level.
        Assert.Equal(100f, Progression().GetStat(PlantStat.WaterMaxLevel, 9));
        Assert.Equal(40, Progression().GetMineralRequired(PlantStat.Sight, MineralType.Esther, 7));

        var onlyGrowth = Progression("{\"plantProgressionStats\": [{\"stat\": \"Growth\", \"mineralTypes\": [\"Esther\"], \"progressionLevels\": [{\"statValue\": 2, \"mineralsQuantity\": [{\"mineralType\": \"Esther\", \"mineralQuantity\": 1}]}]}]}");
        // A stat absent from the table gives 0 for both its value and its mineral cost.
        Assert.Equal(0f, onlyGrowth.GetStat(PlantStat.Sight, 1));
        Assert.Equal(0, onlyGrowth.GetMineralRequired(PlantStat.Sight, MineralType.Esther, 1));
    }

    [Fact]
    public void AMineralBreaksAPieceOnceItsResistanceIsWornAndLeavesAfterTheLast()
    {
        // Each piece needs 5 mining to break. Mining 3 leaves 2, and mining 4 then breaks a piece
        // and resets to a full 5 without carrying the excess.
        var esther = new EstherMineralItem(2);
        int emptied = 0;
        esther.OnQuantityReachedZero += () => emptied++;

        Assert.False(esther.Mine(3));
        Assert.Equal(2f, esther.RemainingResistance);
        Assert.True(esther.Mine(4));
        Assert.Equal((1, 5f, 0), (esther.Quantity, esther.RemainingResistance, emptied));
        // The last piece breaking empties the deposit and raises the zero-quantity event exactly
        // once.
        Assert.True(esther.Mine(5));
        Assert.Equal((0, 1), (esther.Quantity, emptied));
    }

    [Fact]
    public void AWaterPointRunsDryWhileGroundWaterNeverDoes()
    {
        var point = new WaterPointItem(2);
        var ground = new GroundWaterItem(1);
        int pumped = 0, dry = 0;
        point.OnWaterPumped += q => pumped += q;
        ground.OnWaterPumped += q => pumped += q;
        point.OnQuantityReachedZero += () => dry++;
        ground.OnQuantityReachedZero += () => dry++;

        point.Pump();
        Assert.Equal(0, dry);
        point.Pump();
        for (int i = 0; i < 5; i++) ground.Pump();

        // Each pump yields 1, so two point pumps and five ground pumps give 7. Only the point runs
        // dry, while ground water keeps its quantity.
        Assert.Equal((7, 1), (pumped, dry));
        Assert.True(point.IsEmpty);
        Assert.Equal(1, ground.Quantity);
    }

    [Fact]
    public void WaterIsCappedAtTheMaxAndANewMaxIsAnnounced()
    {
        var context = new GameContext(10, 6, Progression());
        (int, int) water = default, max = default;
        // Both events pass the requested value and the value actually stored.
        context.OnWaterAmountChanged += (requested, stored) => water = (requested, stored);
        context.OnMaxWaterAmountChanged += (requested, stored) => max = (requested, stored);

        context.WaterAmount = 45;
        // A request of 45 is capped at the starting maximum of 30.
        Assert.Equal((45, 30), water);
        context.MaxWaterAmount = 40;
        Assert.Equal((40, 40), max);
        // Raising the maximum to 40 does not raise the stored water.
        Assert.Equal((45, 30), water);
    }

    [Fact]
    public void ATileGrowsWhenNextToARootAndEmptyOrHoldingALeaf()
    {
        // Builds a tile at (0, 0) with the given item and rooted sides.
        Tile With(TileItem item, SideType sides) => new Tile("earth_1", 0, 0, item) { RootedSides = sides };

        // A tile needs at least one rooted side, and only an empty tile or one holding a leaf can
        // grow.
        Assert.False(With(null, 0).CanGrow());
        Assert.True(With(null, SideType.Left).CanGrow());
        Assert.True(With(new LeafItem(2), SideType.Top).CanGrow());
        Assert.False(With(new AthalieMineralItem(2), SideType.Top).CanGrow());
        Assert.False(With(new WaterPointItem(2), SideType.Top | SideType.Right).CanGrow());
    }

    [Fact]
    public void WorldPointsMapToTheirCellAndOutsidePointsToNone()
    {
        // A 4 by 3 grid of unit cells whose lower left corner is at (−2, −1).
        var grid = new TileGrid(4, 3, new Vector3(-2, -1), (x, y) => new Tile("earth_1", x, y), false);

        Assert.Equal((0, 0), (grid.GetTile(new Vector3(-2f, -1f)).X, grid.GetTile(new Vector3(-2f, -1f)).Y));
        // (1.9, 1.9) is 3.9 and 2.9 from the corner, so it falls in cell (3, 2).
        Assert.Equal((3, 2), (grid.GetTile(new Vector3(1.9f, 1.9f)).X, grid.GetTile(new Vector3(1.9f, 1.9f)).Y));
        Assert.Null(grid.GetTile(new Vector3(-2.1f, 0)));
        // x = 2 lies exactly at the right edge, which counts as outside the grid.
        Assert.Null(grid.GetTile(new Vector3(2f, 0)));
        Assert.Null(grid.GetTile(0, -1));
    }

    [Fact]
    public void UpgradeAmountStaysWithinWhatIsOwnedAndStillRequired()
    {
        Play.NewGame();
        Play.Context.AddMineralQuantity(MineralType.Esther, 3);
        Play.ClickPlant();

        Play.PressTimes("Plus", 1, 5);
        // Plus stops at the 3 Esther owned, which is also the 3 required.
        Assert.Equal(new[] { "3/3", "0/2" }, Play.Texts("Amount"));
        Play.PressTimes("Minus", 1, 4);
        // Four presses of Minus from 3 stop at 0.
        Assert.Equal("0/3", Play.Texts("Amount").First());

        Play.PressTimes("Plus", 1, 2);
        Engine.Press("Upgrade");
        Engine.Step();
        Play.Context.AddMineralQuantity(MineralType.Esther, -1);
        Assert.Equal(0, Play.Context.GetMineralQuantity(MineralType.Esther));
        // Two of the three required were spent, so one is still required. With no Esther left, the
        // amount stays 0/1.
        Play.PressTimes("Plus", 1, 2);
        Assert.Equal("0/1", Play.Texts("Amount").First());

        Play.Context.AddMineralQuantity(MineralType.Esther, 5);
        Play.PressTimes("Plus", 1, 2);
        // With 5 owned, Plus still stops at the single one still required.
        Assert.Equal("1/1", Play.Texts("Amount").First());
    }

    [Fact]
    public void AClickWhileTheTileMenuIsOpenOnlyClosesIt()
    {
        Play.NewGame();
        Play.Click(12, 18);

        // The click on (11, 19) only closes the menu. Both tiles go back to Default and no root is
        // grown or spent.
        Play.Click(11, 19);

        Assert.Empty(Engine.All<TileMenuManager>());
        Assert.Equal((TileState.Default, TileState.Default), (Play.Tile(12, 18).TileState, Play.Tile(11, 19).TileState));
        Assert.Equal((9, false), (Play.Context.RootNumber, Play.Tile(11, 19).IsRooted));
    }
}
