/*
 * Stand-in for the backpack mod that WeightCore finds by reflection; it is not that mod's code.
 * Only the member that WeightCore calls is written: a backpack item keeps the stacks it carries in
 * its own metadata, and LoadBackpackContents hands them back.
 */
namespace Ilubluchernih
{
    public static class Core
    {
        /// <summary>
        /// Metadata key under which a backpack item keeps its stacks (an ItemStack[]).
        /// </summary>
        public const string ContentsKey = "BackpackContents";

        /// <summary>
        /// The stacks that the backpack item carries; an item that carries nothing gives an empty
        /// array.
        /// </summary>
        public static ItemStack[] LoadBackpackContents(ItemValue backpack, string reason)
        {
            if (backpack != null && backpack.Metadata.TryGetValue(ContentsKey, out object contents)) return (ItemStack[])contents;
            return new ItemStack[0];
        }
    }
}
