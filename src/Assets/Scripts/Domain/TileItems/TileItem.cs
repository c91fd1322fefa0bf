/*
 * Abstract base for tile contents; ToString joins Name and GetDescription with a colon.
 */
namespace Assets.Scripts.Domain.TileItems
{
    public abstract class TileItem
    {
        public abstract string Name { get; }

        public abstract string GetDescription();

        public override string ToString()
        {
            return this.Name + " : " + this.GetDescription();
        }
    }
}
