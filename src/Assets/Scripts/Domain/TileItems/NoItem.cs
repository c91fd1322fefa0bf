/*
 * Empty-cell placeholder that keeps a tile's Item set while HasItem stays false.
 */
namespace Assets.Scripts.Domain.TileItems
{
    public class NoItem : TileItem
    {
        public override string Name => "Vide";

        public override string GetDescription()
        {
            return "Il n'y a rien ici";
        }
    }
}
