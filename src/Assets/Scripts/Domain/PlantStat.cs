/*
 * Plant stats that PlantProgression prices per level and PlantBaseStats tracks.
 */
namespace Assets.Scripts.Domain
{
    public enum PlantStat
    {
        MiningSpeed,
        Sight,
        WaterMaxLevel,
        Growth,
    }
}
