/*
 * Builds the view above the grid: the sky, a row of grass, the clickable plant and drifting
 * semi-transparent clouds. Setup ties plant upgrades to the game's level-up event. Render places
 * the sky, plant and grass, and through RenderSky it computes limitX, the horizontal edge where
 * clouds spawn. StartSpawn then lets FixedUpdate spawn a cloud at an edge every timeToSpawnCloud
 * seconds, and plant clicks are forwarded through OnPlantClicked.
 */
using Assets.Scripts.Domain;
using Assets.Scripts.Utils;
using System;
using UnityEngine;

public class SurfaceController : MonoBehaviour
{
    [SerializeField]
    private Transform skyTransform;
    [SerializeField]
    private float timeToSpawnCloud = 3f;
    [SerializeField]
    private float averageSpeed = 2f;
    [SerializeField]
    private Sprite[] cloudSpritesToSpawn;
    [SerializeField]
    private Sprite[] grassSpritesToSpawn;
    [SerializeField]
    private Cloud cloudPrefab;
    [SerializeField]
    private Grass grassPrefab;
    [SerializeField]
    private PlantRenderer plantRenderer;

    /// <summary>
    /// Invoked with ?. on plant MouseDown, so nothing happens while it is unset.
    /// </summary>
    public Action OnPlantClicked { get; set; }

    /// <summary>
    /// Starts at 0, so the first cloud spawns on the first physics step after StartSpawn.
    /// </summary>
    private float spawnCooldown = 0;
    private float limitX;
    private bool isSpawning;

    private void FixedUpdate()
    {
        if (!isSpawning)
            return;

        if (spawnCooldown <= 0)
        {
            SpawnInLimit();
            spawnCooldown = timeToSpawnCloud;
        }

        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the countdown runs in
        // seconds.
        spawnCooldown -= Time.deltaTime;
    }

    public void Setup(GameContext gameContext)
    {
        plantRenderer.Setup(1, 5);
        // Each level-up event advances the renderer by exactly one level, whatever newLevel is,
        // and PlantRenderer stops at 5.
        gameContext.PlantBaseStats.OnLevelUp += (int newLevel, PlantStat stat) =>
        {
            plantRenderer.Upgrade();
        };
    }

    public void Render(GridRenderer gridRenderer)
    {
        RenderSky(gridRenderer);
        plantRenderer.transform.position = new Vector2(0, Camera.main.orthographicSize);
        // Each call to Render adds another set of mouse handlers to the plant.
        plantRenderer.MouseEnter += () =>
        {
            plantRenderer.HoverSprite();
        };
        plantRenderer.MouseExit += () =>
        {
            plantRenderer.UnhoverSprite();
        };
        plantRenderer.MouseDown += () =>
        {
            OnPlantClicked?.Invoke();
        };
        RenderGrass(gridRenderer);
    }

    public void RenderGrass(GridRenderer gridRenderer)
    {
        for (int i = 0; i < gridRenderer.Width; i++)
        {
            var grass = Instantiate(grassPrefab, transform);
            // With both widths 8, the grass x positions run from -4 to 3, which centres the row on
            // x 0 at y equal to orthographicSize.
            grass.transform.position = new Vector2(i - (gridRenderer.GetTileGrid().Width / 2), Camera.main.orthographicSize);
        }
    }

    public void RenderSky(GridRenderer gridRenderer)
    {
        // Sits at twice the orthographic size in y with z 1, and its x scale follows half the grid
        // width.
        skyTransform.position = new Vector3(0, Camera.main.orthographicSize * 2, 1);
        skyTransform.localScale = new Vector2(gridRenderer.Width / 2f, 1);
        // Half the grid width plus half the camera's view width: width 10, size 5 and aspect 16:9
        // give 5 + 8.89 ≈ 13.89. Until this runs, limitX is 0.
        limitX = (gridRenderer.Width / 2f) + (Camera.main.orthographicSize * Camera.main.aspect); 
    }

    public void StartSpawn()
    {
        isSpawning = true;
    }

    public void SpawnMassivelyAtRandom(int numberToSpawn)
    {
        for (int i = 0; i < numberToSpawn; i++)
        {
            var xPosition = UnityEngine.Random.Range(-limitX, limitX);
            // Random.Range on ints excludes the max, so this yields 0 or 1.
            var moveDirection = UnityEngine.Random.Range(0, 2) == 0 ? Vector2.right : Vector2.left;
            Spawn(xPosition, moveDirection);
        }
    }

    private void SpawnInLimit()
    {
        var xPosition = limitX;
        // 0 spawns at the left edge moving right, and 1 spawns at the right edge moving left, so
        // edge clouds always head across the scene.
        var randomDirection = UnityEngine.Random.Range(0, 2);

        if (randomDirection == 0)
        {
            xPosition = -limitX;
        }

        var moveDirection = randomDirection == 0 ? Vector2.right : Vector2.left;
        Spawn(xPosition, moveDirection);
    }

    private void Spawn(float xPosition, Vector2 moveDirection)
    {
        var cloud = Instantiate(cloudPrefab, transform);
        cloud.SetSprite(RandomSprite());

        // With orthographicSize 5, clouds spawn between y 7 and 15.
        var maxY = Camera.main.orthographicSize * 3;
        var minY = Camera.main.orthographicSize * 1.4f;
        var yPosition = UnityEngine.Random.Range(minY, maxY);
        cloud.transform.position = new Vector2(xPosition, yPosition);
        cloud.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, .3f);
        // With averageSpeed 2, the speed falls between 1.4 and 2.6.
        var speed = UnityEngine.Random.Range(averageSpeed * .7f, averageSpeed * 1.3f);
        // Passes Cloud a bound one unit beyond the spawn edge.
        cloud.StartMoving(speed, moveDirection, limitX + 1);
    }

    private Sprite RandomSprite()
    {
        // Int Random.Range excludes the length, so the index is valid whenever the array holds at
        // least one sprite.
        var randomIndex = UnityEngine.Random.Range(0, cloudSpritesToSpawn.Length);
        return cloudSpritesToSpawn[randomIndex];
    }
}
