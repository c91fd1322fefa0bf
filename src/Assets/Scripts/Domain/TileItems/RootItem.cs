/*
 * Marks a rooted cell; Tile.IsRooted checks for exactly this type.
 */
namespace Assets.Scripts.Domain.TileItems
{
    class RootItem : TileItem
    {
        public override string Name => "root_1";

        public override string GetDescription()
        {
            return "Racine";
        }
    }
}
