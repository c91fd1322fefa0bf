/*
 * Acceptance tests that drive the game through its real scenes with the Play and Engine helpers,
 * one scenario per test. Each test starts from a fresh run with Play.Start or Play.NewGame, then
 * presses buttons, moves the pointer, clicks tiles and advances simulated time with Engine.Step
 * and Engine.Run before reading scene objects, UI texts and the game context. Expected values come
 * from the scene setup, such as a grid whose top row is 19, nine starting roots and a water bar
 * out of 30.
 */
using System;
using System.Linq;
using Assets.Scripts.Domain;
using Assets.Scripts.Domain.TileItems;
using Assets.Scripts.MonoBehaviours;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of the game, played through the example's scenes.</summary>
public class JobTests
{
    [Fact]
    public void StartKeepsTheSystemsThroughSceneLoadsAndOpensTheMenuOnItsStartPanel()
    {
        // Every shared system must live on one game object, so that the single object survives the
        // switch to the Game scene.
        Play.Start();
        var systems = AudioManager.Instance.gameObject;

        // Comparing three copies of the audio object checks in one assertion that the navigator
        // and both mouse singletons share its object.
        Assert.Equal(new[] { systems, systems, systems }, new[] { SceneNavigator.Instance.gameObject, MousableManager2D.Instance.gameObject, MousePosition2D.Instance.gameObject });
        Assert.Equal("Menu", Engine.SceneName);
        Assert.True(Play.Shown("Start"));
        Assert.False(Play.Shown("Return"));

        Engine.Press("Start");
        // The scene load only completes on the next frame, so the scene name is read after one
        // step.
        Engine.Step();

        Assert.Equal("Game", Engine.SceneName);
        // The implicit bool conversion of a Unity object is false once it has been destroyed, so
        // this proves the systems outlived the scene change.
        Assert.True(systems);
        Assert.Same(systems, AudioManager.Instance.gameObject);
    }

    [Fact]
    public void MenuShowsOnePanelAtATimeAndQuitEndsTheRun()
    {
        Play.Start();

        Engine.Press("Options");
        Assert.True(Play.Shown("Return") && !Play.Shown("Start"));
        // The options panel holds exactly three active sliders.
        Assert.Equal(3, Engine.All<Slider>().Count(s => s.gameObject.activeInHierarchy));

        Engine.Press("Return");
        Engine.Press("Credits");
        Assert.Single(Play.Texts("Credits"));
        Assert.False(Play.Shown("Start"));

        Engine.Press("Return");
        // Returning hides the credits panel, so none of its texts are found any more.
        Assert.Empty(Play.Texts("Credits"));
        Engine.Press("Quit");
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void VolumeIsSavedSentToTheMixerInDecibelsAndReadBackInTheNextRun()
    {
        Play.Start();
        Engine.Press("Options");

        // Slider value 0.1 goes to the mixer as 20·log10(0.1) = −20 dB.
        Engine.Slide("SFXVolume", .1f);

        Assert.Equal(.1f, PlayerPrefs.GetFloat("SFXVolume", 0));
        Scenes.Mixer.GetFloat("SFXVolume", out var decibels);
        Assert.Equal(-20f, decibels, 3);

        // The second run keeps PlayerPrefs, so the stored 0.1 is applied again at start without
        // opening the options panel.
        Play.Start(keepPrefs: true);
        Scenes.Mixer.GetFloat("SFXVolume", out decibels);
        Assert.Equal(-20f, decibels, 3);
        Scenes.Mixer.GetFloat("MainVolume", out decibels);
        // MainVolume was never moved, so the mixer gets its default of 0.5, which is 20·log10(0.5)
        // ≈ −6.02 dB.
        Assert.Equal(Math.Log10(.5) * 20, decibels, 3);
        Engine.Press("Options");
        Assert.Equal(.1f, Engine.All<Slider>().Single(s => s.name == "SFXVolume").value);
    }

    [Fact]
    public void NewGameLaysOutTheGridTheSpawnsTheSurfaceAndTheResources()
    {
        Play.NewGame();
        // A predicate that always returns true lists every tile of the grid.
        var tiles = Play.Grid.GetTileGrid().GetTilesWithCriteria(t => true).ToList();

        Assert.Equal(9, Play.Context.RootNumber);
        Assert.Equal("9", Play.Text("Roots"));
        // Every mineral counter starts at "0", looked up by the mineral's enum name.
        Assert.Equal(new[] { "0", "0", "0", "0" }, Enum.GetNames(typeof(MineralType)).Select(Play.Text));
        Assert.Equal(1, Engine.All<Image>().Single(i => i.name == "WaterBar").fillAmount);
        // Only the plant's tile at column 12, row 19 starts rooted.
        Assert.Equal(new[] { Play.Tile(12, 19) }, tiles.Where(t => t.IsRooted));
        Assert.All(tiles, t => Assert.Equal(t.Y == 19, t.HasGrass));
        // Fog covers every tile more than two tiles away from the plant's tile.
        Assert.All(tiles, t => Assert.Equal(t.DistanceTo(Play.Tile(12, 19)) > 2, Play.Grid.GetTileRendererFromTile(t).HasFog));
        (Type type, int count, float min, float max)[] bands =
        {
            (typeof(EstherMineralItem), 6, .75f, .95f), (typeof(AthalieMineralItem), 4, .6f, .9f), (typeof(AndromaqueMineralItem), 4, .4f, .85f),
            (typeof(MithridateMineralItem), 4, .1f, .8f), (typeof(LeafItem), 4, .5f, .9f), (typeof(WaterPointItem), 8, .7f, .9f), (typeof(GroundWaterItem), 3, 0, .45f),
        };
        // Each band gives an item type, how many appear (the count, up to two more) and the rows
        // they may land on as a fraction of 20. For example, Esther's 0.75 to 0.95 allows rows 15
        // to 19.
        foreach (var (type, count, min, max) in bands)
        {
            // Exact type comparison keeps the base types of mineral and water items from matching
            // each other's subclasses.
            var spawned = tiles.Where(t => t.Item.GetType() == type).ToList();
            Assert.InRange(spawned.Count, count, count + 2);
            Assert.All(spawned, t => Assert.InRange(t.Y, min * 20, max * 20f));
        }
        // The number of Grass objects matches the grassed tiles of the top row.
        Assert.Equal(24, Engine.All<Grass>().Count());
        Assert.Equal("plant1", Play.Layer(Engine.All<PlantRenderer>().Single(), "PlantSprite").sprite.name);
        // The first sound played in a new game is the game music, which is why later tests skip
        // it.
        Assert.Equal("game-music", Play.Sounds.First());

        var clouds = Engine.All<Cloud>().ToList();
        Assert.Equal(40, clouds.Count);
        var x = clouds[0].transform.position.x;
        Engine.Run(1);
        Assert.NotEqual(x, clouds[0].transform.position.x);
        // After 34 seconds every starting cloud has been destroyed, yet newer clouds exist, so
        // clouds keep being spawned.
        Engine.Run(33);
        Assert.All(clouds, c => Assert.True(c == null));
        Assert.NotEmpty(Engine.All<Cloud>());
    }

    [Fact]
    public void MoveInputMovesTheCameraWithinTheGridLimits()
    {
        Play.NewGame();

        var camera = Camera.main.transform;

        Engine.Move(new Vector2(1, 1));
        Engine.Run(3);
        // Three seconds of diagonal input pin the camera at x = 12 − 5·16/9 ≈ 3.11 and y = 10. The
        // opposite input then pins it at the mirrored limits.
        Assert.Equal(12 - 5 * 16 / 9f, camera.position.x, 4);
        Assert.Equal(10f, camera.position.y, 4);

        Engine.Move(new Vector2(-1, -1));
        Engine.Run(5);
        Assert.Equal(5 * 16 / 9f - 12, camera.position.x, 4);
        Assert.Equal(-10f, camera.position.y, 4);
    }

    [Fact]
    public void HoverShowsWhereARootCanGrowAndLeavesRootsAndFogAsTheyAre()
    {
        Play.NewGame();
        // Reads the Selection layer of the renderer at a given cell, whose sprite and alpha show
        // the hover feedback.
        SpriteRenderer Selection(int column, int row) => Play.Layer(Play.Grid.GetTileRendererFromPos(column, row), "Selection");

        Play.PointAt(11, 19);
        Assert.Equal(TileState.Hover, Play.Tile(11, 19).TileState);
        // (11, 19) borders the rooted plant tile, so it shows the plain selection sprite at full
        // alpha.
        Assert.Equal(("selection", 1f), (Selection(11, 19).sprite.name, Selection(11, 19).color.a));

        Play.PointAt(11, 18);
        Assert.Equal(TileState.Default, Play.Tile(11, 19).TileState);
        Assert.Equal(0, Selection(11, 19).color.a);
        // (11, 18) touches no root, so it shows the error sprite instead.
        Assert.Equal(("selection-error", 1f), (Selection(11, 18).sprite.name, Selection(11, 18).color.a));

        Play.PointAt(12, 19);
        // Hovering the rooted tile or a fogged tile changes its state but shows no selection
        // overlay.
        Play.PointAt(3, 3);
        Assert.Equal(TileState.Hover, Play.Tile(3, 3).TileState);
        Assert.Equal(0, Selection(12, 19).color.a);
        Assert.Equal(0, Selection(3, 3).color.a);

        string released = "";
        foreach (var (column, row) in new[] { (11, 19), (3, 3) })
        {
            Play.Grid.GetTileRendererFromPos(column, row).MouseUp += () => released += $"({column}, {row})";
        }
        // A click releases only on the tile under the pointer, so only the handler for (3, 3)
        // runs.
        Engine.Click();
        Assert.Equal("(3, 3)", released);
    }

    [Fact]
    public void GrowingARootSpendsOneConsumesALeafRevealsAndRootsTheNeighbours()
    {
        Play.NewGame();

        // A fogged tile opens no tile menu. A growable one is selected and opens it.
        Play.Click(3, 3);
        Assert.Empty(Engine.All<TileMenuManager>());
        Play.Click(12, 18);
        Assert.Equal(TileState.Selected, Play.Tile(12, 18).TileState);
        Assert.Single(Engine.All<TileMenuManager>());

        // A second click on the selected tile grows the root and closes the menu.
        Play.Click(12, 18);

        Assert.Empty(Engine.All<TileMenuManager>());
        Assert.True(Play.Tile(12, 18).IsRooted);
        Assert.Equal("8", Play.Text("Roots"));
        // Skipping the opening music leaves two grow sounds for this one growth.
        Assert.Equal(new[] { "grow", "grow" }, Play.Sounds.Skip(1));
        Assert.False(Play.Grid.GetTileRendererFromPos(12, 16).HasFog);
        // The rooted sides record links in both directions. The plant tile gains a bottom link and
        // (11, 18) gains a right link toward the new root.
        Assert.Equal(SideType.Top | SideType.Bottom, Play.Tile(12, 19).RootedSides);
        Assert.Equal(SideType.Right, Play.Tile(11, 18).RootedSides);
        Assert.Equal("root_2_1", Play.Layer(Play.Grid.GetTileRendererFromPos(12, 19), "Item").sprite.name);

        Play.Grow(12, 17);
        Assert.True(((WaterItem)Play.Tile(13, 17).Item).IsRooted);
        int leaf = ((LeafItem)Play.Tile(11, 17).Item).Quantity;
        Play.Grow(11, 17);
        Assert.True(Play.Tile(11, 17).IsRooted);
        // Nine roots minus three growths leaves 6, and growing onto the leaf adds its quantity
        // back.
        Assert.Equal(6 + leaf, Play.Context.RootNumber);
    }

    [Fact]
    public void RootedMineralsAreMinedPieceByPieceUntilTheDepositLeaves()
    {
        Play.NewGame();
        Play.Grow(12, 18);
        Play.Grow(12, 17);
        Play.Grow(12, 16);
        var esther = (MineralItem)Play.Tile(12, 15).Item;
        var item = Play.Layer(Play.Grid.GetTileRendererFromPos(12, 15), "Item").transform;
        var (from, to) = (Play.Grid.GetTileRendererFromPos(12, 15).VFXPosition, Play.Grid.GetTileRendererFromPos(12, 16).VFXPosition);

        bool particleFlies = false;
        // Steps frame by frame, up to 150 frames, until the first Esther piece is counted.
        // Meanwhile it watches for a particle travelling up from the mineral's tile toward the
        // root above.
        for (int frame = 0; frame < 150 && Play.Context.GetMineralQuantity(MineralType.Esther) == 0; frame++)
        {
            Engine.Step();
            particleFlies |= Engine.All<ParticleSystem>().Any(p => p.transform.position.x == to.x && p.transform.position.y > from.y + .1f && p.transform.position.y < to.y);
        }
        Engine.Run(.1f);

        // The first piece arrives a little after two seconds of play.
        Assert.InRange(Time.time, 2, 2.3f);
        Assert.Equal("1", Play.Text("Esther"));
        Assert.Contains("mineral", Play.Sounds);
        // The mined item's sprite is scaled above 1 at this point.
        Assert.True(item.localScale.x > 1);
        Assert.True(particleFlies);

        // Three seconds per remaining piece are enough for the deposit to be removed from its
        // tile.
        Engine.Run(3 * esther.Quantity);
        Assert.IsType<NoItem>(Play.Tile(12, 15).Item);
        Assert.Equal(0, esther.Quantity);
    }

    [Fact]
    public void WaterDrainsIsPumpedUntilThePointRunsDryAndLosingStopsTheGameUntilRestart()
    {
        Play.NewGame();
        Engine.Run(4.1f);
        // Water drains from 30 to 28 in the first 4.1 seconds, and the bar shows that as a
        // fraction of 30.
        Assert.Equal(28, Play.Context.WaterAmount);
        Assert.Equal(28 / 30f, Engine.All<Image>().Single(i => i.name == "WaterBar").fillAmount);

        Play.Grow(12, 18);
        Play.Grow(12, 17);
        var point = (WaterPointItem)Play.Tile(13, 17).Item;
        int water = Play.Context.WaterAmount;
        Engine.Run(2);
        // Once rooted, the water point adds enough that the stock ends one higher after two
        // seconds despite the drain.
        Assert.Equal(water + 1, Play.Context.WaterAmount);
        Engine.Run(point.Quantity + .5f);
        Assert.IsType<NoItem>(Play.Tile(13, 17).Item);

        // With no more supply the stock reaches 0, which shows the Restart panel. For the next 11
        // seconds no root is produced, though one normally comes every ten seconds.
        Engine.Run(62);
        Assert.Equal(0, Play.Context.WaterAmount);
        Assert.True(Play.Shown("Restart"));
        int roots = Play.Context.RootNumber;
        Engine.Run(11);
        Assert.Equal(roots, Play.Context.RootNumber);

        Engine.Press("Restart");
        Engine.Step();
        Assert.False(Play.Shown("Restart"));
        // Restart brings back the starting state of 9 roots and 30 water.
        Assert.Equal((9, 30), (Play.Context.RootNumber, Play.Context.WaterAmount));
    }

    [Fact]
    public void MenuOnTheEndScreenGoesBackToTheMenuFromWhichANewGameStarts()
    {
        Play.NewGame();
        var systems = AudioManager.Instance.gameObject;
        // 95 seconds are long enough for the water to run out and the end screen to show.
        Engine.Run(95);

        Engine.Press("Menu");
        Engine.Step();
        Assert.Equal("Menu", Engine.SceneName);
        Assert.True(Play.Shown("Start") && !Play.Shown("Return"));
        Assert.Same(systems, SceneNavigator.Instance.gameObject);

        Engine.Press("Start");
        Engine.Step();
        Assert.Equal((9, 30), (Play.Context.RootNumber, Play.Context.WaterAmount));
    }

    [Fact]
    public void ARootIsProducedEveryTenSeconds()
    {
        Play.NewGame();

        // The root count stays at 9 until just past ten seconds of play.
        Engine.Run(9.9f);
        Assert.Equal("9", Play.Text("Roots"));
        Engine.Run(.2f);
        Assert.Equal("10", Play.Text("Roots"));
    }

    [Fact]
    public void PlantMenuSpendsMineralsOnAStatAndLevelsItUpToItsMax()
    {
        // God mode supplies the minerals this test spends.
        Play.NewGame(god: true);

        Play.ClickPlant();
        Assert.Equal(("Absorption", "1/5"), (Play.Text("Stat"), Play.Text("Level")));
        // The description text is French, matching the French tab names.
        Assert.EndsWith("vitesse de 3. Niveau suivant : 5", Play.Text("Description"));
        Assert.Equal(new[] { "Absorption", "Vision", "Eau", "Croissance" }, Play.Texts("TabName"));
        Play.Click(12, 18);
        Assert.Empty(Engine.All<TileMenuManager>());

        // Tab 4 is Croissance, whose two required minerals are Andromaque and Mithridate.
        Engine.Press("Tab", 4);
        Engine.Step();
        Assert.Equal(new[] { "Andromaque", "Mithridate" }, Play.Texts("Mineral"));
        Play.PressTimes("Plus", 1, 3);
        Play.PressTimes("Plus", 2, 1);
        Assert.Equal(new[] { "2/2", "1/1" }, Play.Texts("Amount"));
        int roots = Play.Context.RootNumber, andromaque = Play.Context.GetMineralQuantity(MineralType.Andromaque);
        Engine.Press("Upgrade");
        Assert.Equal("2/5", Play.Text("Level"));
        // Upgrading takes the two Andromaque put in and raises the root count by 6 + 4.
        Assert.Equal((roots + 6 + 4, andromaque - 2), (Play.Context.RootNumber, Play.Context.GetMineralQuantity(MineralType.Andromaque)));
        Engine.Step();
        Assert.Equal("plant2", Play.Layer(Engine.All<PlantRenderer>().Single(), "PlantSprite").sprite.name);

        // Tab 3 (Eau) is raised from level 1 to 5. Each pass waits one second for god mode to
        // refill the minerals, then puts in up to 25 and 10 before upgrading.
        Engine.Press("Tab", 3);
        Engine.Step();
        for (int level = 1; level < 5; level++)
        {
            Engine.Run(1);
            Play.PressTimes("Plus", 1, 25);
            Play.PressTimes("Plus", 2, 10);
            Engine.Press("Upgrade");
            Engine.Step();
        }
        Assert.Equal(("5/5", 100), (Play.Text("Level"), Play.Context.MaxWaterAmount));
        Assert.EndsWith("jusqu'à 100 eaux. Niveau max atteint.", Play.Text("Description"));
        // At the last level the Upgrade press reports false.
        Assert.False(Engine.Press("Upgrade"));
        Assert.Equal("plant5", Play.Layer(Engine.All<PlantRenderer>().Single(), "PlantSprite").sprite.name);

        Engine.Press("Exit");
        Assert.False(Play.Shown("Upgrade"));
        // While the plant menu is open, clicks on tiles open no tile menu. Once it is closed they
        // do again.
        Play.Click(12, 18);
        Assert.Single(Engine.All<TileMenuManager>());
    }

    [Fact]
    public void HoveringThePlantFadesItsOverlayInAndOut()
    {
        Play.NewGame();
        var overlay = Play.Layer(Engine.All<PlantRenderer>().Single(), "PlantHover");

        // Pointing above the plant fades the hover overlay up to 0.6 alpha within half a second.
        // Pointing away fades it back to 0.
        Engine.PointAt(new Vector2(0, 5.5f));
        Engine.Run(.5f);
        Assert.Equal(.6f, overlay.color.a, 4);

        Engine.PointAt(new Vector2(0, 0));
        Engine.Run(.5f);
        Assert.Equal(0, overlay.color.a, 4);
    }

    [Fact]
    public void GodModeAddsARootAndEachMineralEveryPhysicsStep()
    {
        Play.NewGame(god: true);
        int roots = Play.Context.RootNumber;

        Engine.Run(.1f);

        // Five fixed steps pass in a tenth of a second, each adding one root and one of every
        // mineral.
        Assert.Equal(roots + 5, Play.Context.RootNumber);
        Assert.All(Enum.GetValues<MineralType>(), m => Assert.Equal(5, Play.Context.GetMineralQuantity(m)));
    }
}
