/*
 * Loads the mod once for the whole run, as the game does: the backpack mod's assembly first (the
 * weight code looks for it at the first backpack it weighs), then WeightSystemModInit.InitMod,
 * which applies the Harmony patches process-wide. The state in src/ is static, so tests run one
 * at a time, and each test weighs its own item names (weights are cached by type).
 */
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeightSystem.Tests
{
    public class ModFixture
    {
        public ModFixture()
        {
            _ = typeof(Ilubluchernih.Core).Assembly;
            // Defined by the mod's Config/buffs.xml.
            EntityBuffs.Defined.Add("buffVehicleOverweight");
            new WeightSystemModInit().InitMod(new Mod());
        }
    }

    [CollectionDefinition("Mod")]
    public class ModCollection : ICollectionFixture<ModFixture>
    {
    }

    internal static class World
    {
        public static ItemStack Stack(string name, int count)
        {
            return new ItemStack(new ItemValue(name), count);
        }

        public static EntityVehicle Vehicle(string name, params string[] mods)
        {
            var ev = new EntityVehicle();
            new Vehicle(name, ev) { itemValue = new ItemValue(name, mods.Select(m => new ItemValue(m)).ToArray()) };
            return ev;
        }

        /// <summary>
        /// A backpack item carrying the stacks, kept where the backpack mod keeps them.
        /// </summary>
        public static ItemValue Backpack(string name, params ItemStack[] contents)
        {
            var iv = new ItemValue(name);
            iv.Metadata[Ilubluchernih.Core.ContentsKey] = contents;
            return iv;
        }
    }
}
