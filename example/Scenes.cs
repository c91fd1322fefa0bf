using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Domain.TileItems;
using Assets.Scripts.MonoBehaviours;
using Assets.Scripts.MonoBehaviours.Plants;
using Assets.Scripts.MonoBehaviours.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The Systems prefab and the Menu and Game scenes, built as the engine loads them: objects,
/// components, and serialized fields set by name.
/// </summary>
public static class Scenes
{
    public const int GridWidth = 24, GridHeight = 20;

    /// <summary>GameController's godMode, as set in the inspector.</summary>
    public static bool GodMode { get; set; }

    public static AudioMixer Mixer { get; private set; }

    /// <summary>The mixer's exposed volumes, one slider each in the options.</summary>
    public static readonly string[] VolumeChannels = { "MainVolume", "MusicVolume", "SFXVolume" };

    /// <summary>Registers the Systems prefab and both scenes, runs the Bootstrapper and loads Menu.</summary>
    public static void Start()
    {
        Engine.RegisterResource("systems/Systems", Engine.Asset(Systems));
        Engine.RegisterScene("Menu", Menu);
        Engine.RegisterScene("Game", Game);
        Engine.Boot(typeof(GameController).Assembly, "Menu");
    }

    private static GameObject Systems()
    {
        var systems = new GameObject("Systems");
        Mixer = new AudioMixer { name = "Mixer" };
        Add<AudioManager>(systems, new { mixer = Mixer, musicSource = systems.AddComponent<AudioSource>(), effectsSource = systems.AddComponent<AudioSource>() });
        systems.AddComponent<SceneNavigator>();
        systems.AddComponent<MousableManager2D>();
        systems.AddComponent<MousePosition2D>();
        return systems;
    }

    private static void Menu()
    {
        MakeCamera();
        var canvas = Make("Canvas");
        var (start, options, credits) = (Make("StartPanel", canvas), Make("OptionPanel", canvas), Make("CreditPanel", canvas));
        var menu = Add<StartMenuManager>(Make("StartMenuManager"), new { start_pnl = start, option_pnl = options, credit_pnl = credits });
        Button("Start", start, menu.StartBtn);
        Button("Options", start, menu.OptionPanel);
        Button("Credits", start, menu.CreditPanel);
        Button("Quit", start, () => SceneNavigator.Instance.Quit());
        foreach (var channel in VolumeChannels)
        {
            var slider = Make(channel, options);
            Add<VolumeSlider>(slider, new { volumeChanel = channel, volumeSlider = slider.AddComponent<Slider>() });
        }
        Button("Return", options, menu.ReturnBtn);
        Text("Credits", credits, "Une plante, ses racines et quatre minéraux.");
        Button("Return", credits, menu.ReturnBtn);
    }

    private static void Game()
    {
        var camera = MakeCamera();
        var movement = Add<MovementController>(camera);
        camera.AddComponent<Rigidbody2D>();
        camera.AddComponent<PlayerInput>();

        var particles = Engine.Asset(() => Add<ParticleSystem>(Make("Particles"), new { duration = .5f }).gameObject);
        var grid = Make("Grid");
        var gridRenderer = Add<GridRenderer>(grid, new
        {
            height = GridHeight, width = GridWidth, gridLimit = grid.AddComponent<PolygonCollider2D>(),
            tileRendererPrefab = Engine.Asset(() => TilePrefab(particles)), tileMenuManagerPrefab = Engine.Asset(TileMenuPrefab),
        });

        var spawner = Add<ItemSpawnerController>(Make("ItemSpawner"), new
        {
            estherWrapper = Mineral(MineralType.Esther, 6, .75f, .95f, 3, 6),
            athalieWrapper = Mineral(MineralType.Athalie, 4, .6f, .9f, 2, 5),
            andromaqueWrapper = Mineral(MineralType.Andromaque, 4, .4f, .85f, 2, 4),
            mithridateWrapper = Mineral(MineralType.Mithridate, 4, .1f, .8f, 2, 4),
            leafWrapper = Wrapper(new LeafSpawnWrapper(), 4, .5f, .9f, 2, 4),
            waterPointWrapper = Wrapper(new WaterPointSpawnWrapper(), 8, .7f, .9f, 5, 10),
            groundWaterWrapper = Wrapper(new GroundWaterSpawnWrapper(), 3, 0f, .45f, 1, 1),
        });

        var surface = Make("Surface");
        var sky = Make("Sky", surface);
        sky.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "sky" };
        var plant = Make("Plant", surface);
        plant.AddComponent<BoxCollider2D>().offset = new Vector2(0, 1);
        plant.GetComponent<BoxCollider2D>().size = new Vector2(1, 2);
        var plantSprite = Make("PlantSprite", plant).AddComponent<SpriteRenderer>();
        plantSprite.sprite = Resources.Load<Sprite>("plants/plant1");
        var hover = Make("PlantHover", plant).AddComponent<SpriteRenderer>();
        hover.color = new Color(1, 1, 1, 0);
        var surfaceController = Add<SurfaceController>(surface, new
        {
            skyTransform = sky.transform,
            cloudSpritesToSpawn = new[] { new Sprite { name = "cloud_1" }, new Sprite { name = "cloud_2" }, new Sprite { name = "cloud_3" } },
            cloudPrefab = Engine.Asset(() => Add<Cloud>(Sprite("Cloud", null).gameObject)),
            grassPrefab = Engine.Asset(() => Add<Grass>(Sprite("Grass", null).gameObject)),
            plantRenderer = Add<PlantRenderer>(plant, new { plantSpriteRenderer = plantSprite, hoverSpriteRenderer = hover }),
        });

        var canvas = Make("Canvas");
        var resources = Make("Resources", canvas);
        var minerals = new List<ResourceRowUI>();
        foreach (var type in Enum.GetNames(typeof(MineralType))) minerals.Add(ResourceRow(type, resources));
        var water = Make("WaterBar", resources);
        var resourcesUI = Add<ResourcesUI>(resources, new
        {
            rootResourcesUI = ResourceRow("Roots", resources), mineralsResourcesUI = minerals,
            waterResourceUI = Add<ResourceSliderUI>(water, new { resourceSlider = water.AddComponent<Image>() }),
        });

        var upgrade = Make("PlantUpgradeUI", canvas);
        upgrade.AddComponent<PlayerInput>();
        var container = Make("Container", upgrade);
        var plantUpgradeUI = Add<PlantUpgradeUI>(upgrade, new
        {
            globalContainer = container, plantStatField = Text("Stat", container), levelText = Text("Level", container),
            descriptionText = Text("Description", container), upgradeButton = Button("Upgrade", container), exitButton = Button("Exit", container),
            upgradeRowUIPrefab = Engine.Asset(UpgradeRowPrefab), rowUIContainer = Make("Rows", container).transform,
            upgradeTabUIPrefab = Engine.Asset(UpgradeTabPrefab), tabUIContainer = Make("Tabs", container).transform,
        });
        container.SetActive(false);

        var endScreen = Make("EndScreen", canvas);
        Text("EndText", endScreen, "La plante n'a plus d'eau. Partie perdue !");
        endScreen.SetActive(false);

        var controller = Make("GameController");
        controller.AddComponent<PlayerInput>();
        var gameController = Add<GameController>(controller, new
        {
            godMode = GodMode, plantProgression = Progression(), gameMusic = new AudioClip { name = "game-music" },
            itemsSpawnerController = spawner, gridRenderer, movementController = movement, resourcesUI, plantUpgradeUI,
            endGameScreen = endScreen, surfaceController,
        });
        Button("Restart", endScreen, gameController.OnRestartGame);
        Button("Menu", endScreen, () => SceneNavigator.Instance.GoToMenuScene());
    }

    private static TileRenderer TilePrefab(GameObject particles)
    {
        var tile = Make("Tile");
        tile.AddComponent<BoxCollider2D>().offset = new Vector2(.5f, .5f);
        var curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        VFXSpawner Vfx(string name, int movementType) => Add<VFXSpawner>(Make(name, tile, .5f), new { particlesPrefab = particles, movementType, moveCurve = curve });
        SFXPlayer Sfx(string clip) => Add<SFXPlayer>(Make(clip + "SFX", tile), new { toPlay = new List<AudioClip> { new AudioClip { name = clip } } });
        var selection = Sprite("Selection", tile);
        selection.color = new Color(1, 1, 1, 0);
        return Add<TileRenderer>(tile, new
        {
            spriteRenderer = Sprite("Ground", tile), grassRenderer = Sprite("GrassLayer", tile), itemRenderer = Sprite("Item", tile),
            fogRenderer = Sprite("Fog", tile), selectionLayerRenderer = selection,
            miningMovementVFX = Vfx("MiningMovementVFX", 1), miningStaticVFX = Vfx("MiningStaticVFX", 0),
            waterMovementVFX = Vfx("WaterMovementVFX", 1), waterStaticVFX = Vfx("WaterStaticVFX", 0),
            growRootSFX = Sfx("grow"), mineralSFX = Sfx("mineral"), waterSFX = Sfx("water"),
        });
    }

    private static TileMenuManager TileMenuPrefab()
    {
        var menu = Make("TileMenu");
        Text("TileMenuText", menu, "Faire pousser une racine ici ? OK");
        var ok = Make("OkButton", menu);
        ok.AddComponent<OkButton>();
        ok.AddComponent<BoxCollider2D>().offset = new Vector2(.5f, .5f);
        return menu.AddComponent<TileMenuManager>();
    }

    private static PlantUpgradeRowUI UpgradeRowPrefab()
    {
        var row = Make("UpgradeRow");
        return Add<PlantUpgradeRowUI>(row, new
        {
            mineralTypeField = Text("Mineral", row), upgradeAmountField = Text("Amount", row),
            decreaseAmountButton = Button("Minus", row), increaseAmountButton = Button("Plus", row),
            image = Make("Icon", row).AddComponent<Image>(),
        });
    }

    private static UpgradeTabUI UpgradeTabPrefab()
    {
        var tab = Make("UpgradeTab");
        var button = Button("Tab", tab);
        return Add<UpgradeTabUI>(tab, new { plantStatField = Text("TabName", button.transform), tabButton = button });
    }

    private static ResourceRowUI ResourceRow(string name, GameObject parent)
    {
        var row = Make(name + "Row", parent);
        return Add<ResourceRowUI>(row, new { resourceSpriteRenderer = row.AddComponent<Image>(), resourceQuantityText = Text(name, row) });
    }

    private static MineralSpawnWrapper Mineral(MineralType spawnType, int count, float minDepth, float maxDepth, int minQuantity, int maxQuantity)
        => Engine.Set(Wrapper(new MineralSpawnWrapper(), count, minDepth, maxDepth, minQuantity, maxQuantity), new { spawnType });

    private static T Wrapper<T>(T wrapper, int count, float minDepth, float maxDepth, int minQuantity, int maxQuantity)
        => Engine.Set(wrapper, new
        {
            minNumberToSpawn = count, bonusSpawnNumber = 2, bonusSpawnRate = .5f, minDepthToSpawnPercentage = minDepth,
            maxDepthToSpawnPercentage = maxDepth, minQuantity, maxQuantity,
        });

    /// <summary>The plantProgression asset, read from its data file.</summary>
    public static PlantProgression Progression()
    {
        var progression = ScriptableObject.CreateInstance<PlantProgression>();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "PlantProgression.json")), progression);
        return progression;
    }

    private static GameObject MakeCamera()
    {
        var camera = Make("Main Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>().orthographicSize = 5;
        return camera;
    }

    private static GameObject Make(string name, GameObject parent = null, float offset = 0) => Make(name, parent?.transform, offset);

    private static GameObject Make(string name, Transform parent, float offset = 0)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.transform.localPosition = new Vector3(offset, offset);
        return gameObject;
    }

    private static T Add<T>(GameObject gameObject, object fields = null) where T : Component, new()
    {
        var component = gameObject.AddComponent<T>();
        return fields == null ? component : Engine.Set(component, fields);
    }

    private static SpriteRenderer Sprite(string name, GameObject parent) => Make(name, parent).AddComponent<SpriteRenderer>();

    private static TMP_Text Text(string name, GameObject parent, string text = "") => Text(name, parent.transform, text);

    private static TMP_Text Text(string name, Transform parent, string text = "")
    {
        var label = Make(name, parent).AddComponent<TMP_Text>();
        label.text = text;
        return label;
    }

    private static Button Button(string name, GameObject parent, UnityAction onClick = null)
    {
        var button = Make(name, parent).AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }
}
