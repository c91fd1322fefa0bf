using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Domain;
using Assets.Scripts.MonoBehaviours;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, on a fixed seed, and plays it through the same host calls
/// as the example's commands.
/// </summary>
static class Play
{
    public static readonly List<string> Sounds = new List<string>();

    /// <summary>A new run; the volumes saved by the run before are kept only when asked.</summary>
    public static void Start(int seed = 3, bool god = false, bool keepPrefs = false)
    {
        Engine.Reset();
        Engine.Output = null;
        Sounds.Clear();
        Engine.SoundStarted = clip => Sounds.Add(clip.name);
        if (!keepPrefs) File.Delete(PlayerPrefs.FilePath);
        UnityEngine.Random.InitState(seed);
        Scenes.GodMode = god;
        Scenes.Start();
    }

    /// <summary>Seed 3 puts a leaf at (11, 17), water points at (13, 17) and (11, 16) and Esther at (12, 15).</summary>
    public static void NewGame(bool god = false)
    {
        Start(god: god);
        Engine.Press("Start");
        Engine.Step();
    }

    public static void PointAt(int column, int row)
    {
        Engine.PointAt(new Vector2(column - 11.5f, row - 14.5f));
        Engine.Run(.04f);
    }

    public static void Click(int column, int row)
    {
        PointAt(column, row);
        Engine.Click();
    }

    /// <summary>Selects the tile, then clicks the tile menu's OK button over it.</summary>
    public static void Grow(int column, int row)
    {
        Click(column, row);
        Click(column, row);
    }

    public static void ClickPlant()
    {
        Engine.PointAt(new Vector2(0, 5.5f));
        Engine.Click();
    }

    public static void PressTimes(string button, int n, int times)
    {
        for (int i = 0; i < times; i++) Engine.Press(button, n);
    }

    public static GridRenderer Grid => Engine.All<GridRenderer>().Single();

    public static Tile Tile(int column, int row) => Grid.GetTileGrid().GetTile(column, row);

    public static GameContext Context => GameController.Instance.GameContext;

    public static IEnumerable<string> Texts(string name)
        => Engine.All<TMP_Text>().Where(t => t.name == name && t.gameObject.activeInHierarchy).Select(t => t.text);

    public static string Text(string name) => Texts(name).Single();

    public static bool Shown(string button) => Engine.All<Button>().Any(b => b.name == button && b.gameObject.activeInHierarchy);

    public static SpriteRenderer Layer(Component owner, string name)
        => owner.transform.Cast<Transform>().Single(c => c.name == name).GetComponent<SpriteRenderer>();
}
