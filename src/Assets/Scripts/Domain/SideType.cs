using System;

namespace Assets.Scripts.Domain
{
    /// <summary>
    /// Sides of a tile that touch a rooted neighbour; one bit each, so they combine.
    /// </summary>
    [Flags]
    public enum SideType
    {
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
    }
}
