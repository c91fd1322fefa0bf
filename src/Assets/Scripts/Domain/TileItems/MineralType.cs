namespace Assets.Scripts.Domain.TileItems
{
    public enum MineralType
    {
        Esther,
        Athalie,
        Andromaque,
        Mithridate,
    }
}
