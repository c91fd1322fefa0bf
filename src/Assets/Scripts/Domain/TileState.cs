namespace Assets.Scripts.Domain
{
    public enum TileState
    {
        Default,
        Hover,
        Selected,
    }
}
