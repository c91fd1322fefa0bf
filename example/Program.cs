using System;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Domain;
using Assets.Scripts.Domain.TileItems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds the scenes, runs the frames and takes the player's typed commands.
/// </summary>
public static class Program
{
    private const string Legend = "# fog  . earth  R root  E Esther  A Athalie  N Andromaque  M Mithridate  W water point  G ground water  L leaf  + can grow  ! can't grow  * selected";

    public static void Main(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[++i]));
            if (args[i] == "--god") Scenes.GodMode = true;
        }
        Engine.SoundStarted = clip => Console.WriteLine($"sound: {clip?.name}");
        Scenes.Start();
        Console.WriteLine($"scene {Engine.SceneName}; type a command (wait S, mouse X Y, click, move X Y, press NAME [N], slide NAME V, show, quit)");

        string line;
        while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            switch (words[0])
            {
                case "wait": Engine.Run(Number(1)); break;
                case "mouse": Engine.PointAt(new Vector2(Number(1), Number(2))); Engine.Run(.04f); break;
                case "click": Engine.Click(); break;
                case "move": Engine.Move(new Vector2(Number(1), Number(2))); break;
                case "press":
                    if (!Engine.Press(words[1], words.Length > 2 ? int.Parse(words[2]) : 1)) Console.WriteLine($"no active button {words[1]} to press");
                    Engine.Step();
                    break;
                case "slide":
                    if (!Engine.Slide(words[1], Number(2))) Console.WriteLine($"no active slider {words[1]}");
                    Engine.Step();
                    break;
                case "show": Show(); break;
                case "quit": return;
                default: Console.WriteLine($"unknown command {words[0]}"); break;
            }
        }
    }

    /// <summary>Prints the screen as text.</summary>
    private static void Show()
    {
        var camera = Camera.main;
        Console.WriteLine($"scene {Engine.SceneName}, camera at {(Vector2)camera.transform.position}, time {Time.time:0.00} s");
        foreach (var text in Engine.All<TMP_Text>().Where(t => t.gameObject.activeInHierarchy)) Console.WriteLine($"  {text.name}: {text.text}");
        foreach (var button in Engine.All<Button>().Where(b => b.gameObject.activeInHierarchy))
        {
            var label = button.transform.Cast<Transform>().Select(c => c.GetComponent<TMP_Text>()).FirstOrDefault(t => t != null);
            Console.WriteLine($"  [{button.name}]{(label != null ? " " + label.text : "")}{(button.interactable ? "" : " (disabled)")}");
        }
        foreach (var slider in Engine.All<Slider>().Where(s => s.gameObject.activeInHierarchy)) Console.WriteLine($"  slider {slider.name}: {slider.value:0.000}");
        foreach (var image in Engine.All<Image>().Where(i => i.gameObject.activeInHierarchy && i.sprite == null)) Console.WriteLine($"  {image.name} fill: {image.fillAmount:0.00}");
        var mixer = string.Join(", ", Scenes.VolumeChannels.Select(c => Scenes.Mixer.GetFloat(c, out var db) ? $"{c} {db:0.0} dB" : null).Where(c => c != null));
        if (mixer.Length > 0) Console.WriteLine($"  mixer: {mixer}");

        var gridRenderer = Engine.All<GridRenderer>().FirstOrDefault();
        if (gridRenderer == null) return;
        var plant = Engine.All<SpriteRenderer>().Where(r => r.name.StartsWith("Plant")).ToList();
        Console.WriteLine($"  plant: {plant[0].sprite?.name}, overlay alpha {plant[1].color.a:0.00}; clouds: {Engine.All<Cloud>().Count()}");
        var grid = gridRenderer.GetTileGrid();
        var origin = grid.GetWorldPosition(0, 0);
        Console.WriteLine($"  grid {grid.Width}x{grid.Height}: tile (c, r) is the square from x = c{origin.x:+0;-0}, y = r{origin.y:+0;-0}, one unit wide; {Legend}");
        Console.WriteLine("       " + string.Concat(Enumerable.Range(0, grid.Width).Select(c => (c % 10).ToString())));
        for (int y = grid.Height - 1; y >= 0; y--)
        {
            Console.WriteLine($"  r{y,2}  " + string.Concat(Enumerable.Range(0, grid.Width).Select(x => TileChar(gridRenderer.GetTileRendererFromPos(x, y)))));
        }
    }

    /// <summary>What the player sees of a tile: the selection layer over it, else the fog, else its item.</summary>
    private static char TileChar(TileRenderer renderer)
    {
        var selection = renderer.transform.Cast<Transform>().First(c => c.name == "Selection").GetComponent<SpriteRenderer>();
        if (selection.color.a > 0) return renderer.Tile.TileState == TileState.Selected ? '*' : selection.sprite?.name == "selection" ? '+' : '!';
        if (renderer.HasFog) return '#';
        switch (renderer.Tile.Item)
        {
            case RootItem _: return 'R';
            case MineralItem mineral: return "EANM"[(int)mineral.MineralType];
            case GroundWaterItem _: return 'G';
            case WaterItem _: return 'W';
            case LeafItem _: return 'L';
            default: return '.';
        }
    }
}
