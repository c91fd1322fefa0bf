/*
 * Runs the main game loop. Start builds a GameContext and hands it to the grid, spawners, surface
 * and UI. It also wires spawned minerals, water and leaves so that mining, pumping and consuming
 * feed resources back into that context. FixedUpdate then drives four countdown timers: one mines
 * rooted minerals, one drains one unit of water, one pumps rooted water and one adds one root per
 * interval. When the context reports water at or below zero, Lose sets endGame, which halts every
 * timer, and shows the end screen.
 */
using Assets.Scripts.Domain;
using Assets.Scripts.Domain.TileItems;
using Assets.Scripts.MonoBehaviours.Plants;
using Assets.Scripts.MonoBehaviours.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.MonoBehaviours
{
    public class GameController : Singleton<GameController>
    {
        #region Editor Configurations

        /// <summary>
        /// When set, each fixed step adds one root and one of each of the four mineral types on top
        /// of normal play.
        /// </summary>
        [SerializeField] private bool godMode;

        [Header("General Settings")]
        [SerializeField] private int initialRootNumber = 10;
        [SerializeField] private int initialRootsPerUpgrade = 6;
        [SerializeField] private float timeBetweenMines = 1;
        [SerializeField] private float timeToProduceRoot = 10;
        [SerializeField] private float timeBetweenReduceWater = 2;
        [SerializeField] private float timeBetweenPumping = 1;

        [Space]
        [Header("Controllers References")]
        [SerializeField] private PlantProgression plantProgression;
        [SerializeField] private AudioClip gameMusic;
        [SerializeField] private ItemSpawnerController itemsSpawnerController;
        [SerializeField] private GridRenderer gridRenderer;
        [SerializeField] private MovementController movementController;

        [Space]
        [Header("UI")]
        [SerializeField] private ResourcesUI resourcesUI;
        [SerializeField] private PlantUpgradeUI plantUpgradeUI;
        [SerializeField] private GameObject endGameScreen;

        [Space]
        [Header("Surface")]
        [SerializeField] private SurfaceController surfaceController;

        #endregion

        #region FIELDS
        /// <summary>
        /// These initial values are replaced in Start by InitializeTimerCooldowns with the
        /// configured intervals.
        /// </summary>
        private float mineCooldown = 1;
        private float rootProductionCooldown = 10;
        private float pumpWaterCooldown;
        private float reduceWaterCooldown;
        /// <summary>
        /// Set only by Lose; once true, FixedUpdate returns before any timer runs.
        /// </summary>
        private bool endGame;

        #endregion

        #region Properties

        #region PUBLIC_PROPERTIES

        public GameContext GameContext { get; private set; }

        /// <summary>
        /// Filled from spawner events in InitializeSpawners and never pruned here; the mining and
        /// pumping loops skip spent entries through IsEmpty.
        /// </summary>
        private List<MineralItem> mineralsInGrid = new List<MineralItem>();
        private List<WaterItem> waterInGrid = new List<WaterItem>();
        private List<LeafItem> leafsInGrid = new List<LeafItem>();

        #region EVENTS

        /// <summary>
        /// Raised once for each mineral mined or water source pumped per timer tick, passing the
        /// grid renderer along.
        /// </summary>
        public Action<GridRenderer, MineralItem> OnMineralMined;
        public Action<GridRenderer, WaterItem> OnWaterAbsorbed;

        #endregion

        #endregion

        #region PRIVATE_PROPERTIES

        private PlayerInput playerInput;
        #endregion


        #endregion

        #region UNITY_EVENTS

        protected override void Awake()
        {
            base.Awake();
            // Fetched in Awake because Unity calls OnEnable before Start, and OnEnable already
            // toggles this component.
            playerInput = gameObject.GetComponent<PlayerInput>();
        }

        #region ENABLE_EVENTS

        private void OnEnable()
        {
            playerInput.enabled = true;
        }

        private void OnDisable()
        {
            playerInput.enabled = false;
        }
        #endregion

        private void Start()
        {
            // GameContext must exist first, since the grid, surface and UI setup below all receive
            // it, and the spawner handlers write into it.
            InitializeGameContext();
            InitializeTimerCooldowns();
            InitializeAudioManager();
            InitializeGridRenderer();
            InitializeMovementController();
            InitializeSpawners();
            InitializeSurface();
            InitializeUI();
        }

        private void InitializeTimerCooldowns()
        {
            // Each timer starts at its full interval, so the first mine, drain, pump or root
            // happens one interval after start rather than on the first step.
            reduceWaterCooldown = timeBetweenReduceWater;
            pumpWaterCooldown = timeBetweenPumping;
            mineCooldown = timeBetweenMines;
            rootProductionCooldown = timeToProduceRoot;
        }

        private void InitializeGameContext()
        {
            GameContext = new GameContext(initialRootNumber, initialRootsPerUpgrade, plantProgression);
            GameContext.OnWaterAmountChanged += (changed, newValue) =>
            {
                // Any change that leaves water at zero or below calls Lose, which only sets the
                // end flag and shows the screen, so repeated calls change nothing further.
                if(newValue <= 0)
                {
                    Lose();
                }
            };
        }

        private void InitializeAudioManager()
        {
            AudioManager.Instance.PlayMusic(gameMusic);
        }

        private void InitializeGridRenderer()
        {
            gridRenderer.Render(GameContext);
            gridRenderer.EnableMouseEvents();
        }

        private void InitializeMovementController()
        {
            // Camera half width is aspect ratio times orthographic size. For example, a 1920x1080
            // screen with size 5 gives about 8.89, so a grid 30 wide yields x limits of -6.11 to
            // 6.11.
            var cameraHalfWidth = Screen.width / (float)Screen.height * Camera.main.orthographicSize;
            var gridHalfWidth = gridRenderer.Width / 2f;
            var maxX = gridHalfWidth - cameraHalfWidth;
            var maxY = Camera.main.orthographicSize * 2;
            var minX = cameraHalfWidth - gridHalfWidth;
            // The y limits run from twice the orthographic size down to that value minus the grid
            // height; with size 5 and height 40 this is 10 down to -30.
            var minY = Camera.main.orthographicSize * 2 - gridRenderer.Height;
            movementController.SetLimits(maxX, maxY, minX, minY);
        }

        private void InitializeSpawners()
        {
            // Handlers are attached before SpawnAll so that items it reports are tracked, and
            // their mined pieces, pumped water or consumed leaves update GameContext.
            itemsSpawnerController.OnMineralSpawned += mineral => 
            {

                mineral.OnPieceMined += type =>
                {
                    GameContext.AddMineralQuantity(type, 1);
                };

                mineralsInGrid.Add(mineral);
            };

            itemsSpawnerController.OnWaterSpawned += water =>
            {
                water.OnWaterPumped += quantity =>
                {
                    GameContext.WaterAmount += quantity;
                };

                waterInGrid.Add(water);
            };

            // Leaves arrive through the generic OnItemSpawned event, so the type test picks them
            // out; other item types are ignored here.
            itemsSpawnerController.OnItemSpawned += item =>
            {
                if (item is LeafItem leafItem)
                {
                    leafItem.OnConsumed += quantity =>
                    {
                        GameContext.RootNumber += quantity;
                    };
                    leafsInGrid.Add(leafItem);
                }
            };

            itemsSpawnerController.SpawnAll(gridRenderer);
        }

        private void InitializeSurface()
        {
            surfaceController.Setup(GameContext);
            surfaceController.Render(gridRenderer);
            surfaceController.SpawnMassivelyAtRandom(40);
            surfaceController.StartSpawn();
            surfaceController.OnPlantClicked += () =>
            {
                plantUpgradeUI.ToggleOpenMenu();
            };
        }

        private void InitializeUI()
        {
            resourcesUI.SetupResourcesUI(GameContext);
            plantUpgradeUI.SetupPlantUpgradesUI(GameContext);
            // Grid mouse events stay off while the upgrade menu is open and come back when it
            // closes.
            plantUpgradeUI.OnMenuOpened += () =>
            {
                gridRenderer.DisableMouseEvents();
            };
            plantUpgradeUI.OnMenuClosed += () =>
            {
                gridRenderer.EnableMouseEvents();
            };
        }

        private void FixedUpdate()
        {
            if (endGame)
            {
                return;
            }

            // In FixedUpdate, Time.deltaTime returns the fixed timestep, so with 0.02 s steps and
            // timeBetweenMines of 1, mining runs every 50 steps.
            HandleMining();
            HandleWaterReduction();
            HandleWaterPumping();
            HandleRootProduction();
        }
        #endregion

        #region INTERNAL
        private void HandleMining()
        {
            mineCooldown -= Time.deltaTime;
            if (mineCooldown <= 0)
            {
                MineRootedMinerals();
                // Resetting to the full interval drops any overshoot: a cooldown at -0.01 becomes
                // exactly timeBetweenMines, the same pattern the other three timers follow.
                mineCooldown = timeBetweenMines;
            }

            if (godMode) 
            {
                GameContext.RootNumber++;
                GameContext.AddMineralQuantity(MineralType.Esther, 1);
                GameContext.AddMineralQuantity(MineralType.Athalie, 1);
                GameContext.AddMineralQuantity(MineralType.Andromaque, 1);
                GameContext.AddMineralQuantity(MineralType.Mithridate, 1);
            }
        }

        private void HandleRootProduction()
        {
            rootProductionCooldown -= Time.deltaTime;
            if (rootProductionCooldown <= 0)
            {
                ProduceRoot();
                rootProductionCooldown = timeToProduceRoot;
            }
        }

        private void HandleWaterReduction()
        {
            reduceWaterCooldown -= Time.deltaTime;
            if (reduceWaterCooldown <= 0)
            {
                ReduceWater();
                reduceWaterCooldown = timeBetweenReduceWater;
            }
        }

        private void HandleWaterPumping()
        {
            pumpWaterCooldown -= Time.deltaTime;
            if (pumpWaterCooldown <= 0)
            {
                PumpWater();
                pumpWaterCooldown = timeBetweenPumping;
            }
        }

        private void MineRootedMinerals()
        {
            // Only minerals that are rooted and still have something left are mined, each by the
            // context's current MiningSpeed.
            foreach (var mineral in mineralsInGrid.Where(m => m.IsRooted && !m.IsEmpty))
            {
                mineral.Mine(GameContext.MiningSpeed);
                OnMineralMined?.Invoke(gridRenderer, mineral);
                Debug.Log($"Mining {mineral}: {mineral.RemainingResistance}/{mineral.BaseResistance}");
            }
        }

        private void ProduceRoot()
        {
            GameContext.RootNumber++;
        }

        private void PumpWater()
        {
            // Rooted, non-empty water sources are pumped; any OnWaterPumped they raise adds to
            // WaterAmount through the handler set in InitializeSpawners.
            foreach (var water in waterInGrid.Where(w => w.IsRooted && !w.IsEmpty))
            {
                water.Pump();
                OnWaterAbsorbed?.Invoke(gridRenderer, water);
                Debug.Log($"Pumping {water}: {water.Quantity}");
            }
        }

        private void ReduceWater()
        {
            // One unit drains per interval, every 2 s with the default timeBetweenReduceWater; if
            // the change is reported at 0 or below, the handler from InitializeGameContext calls
            // Lose.
            GameContext.WaterAmount--;
        }

        public void OnRestartGame()
        {
            SceneNavigator.Instance.GoToGameScene();
        }

        private void Lose()
        {
            // Setting endGame first stops the fixed-step timers; the end screen is then shown.
            endGame = true;
            endGameScreen.gameObject.SetActive(true);
        }
        #endregion
    }
}
