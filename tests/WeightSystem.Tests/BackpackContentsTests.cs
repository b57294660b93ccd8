/*
 * What backpacks hold, weighed through the backpack mod that the fixture loads before anything is
 * weighed: contents times count, nesting up to depth 5, the tooltip's stored part, and the bag and
 * equipment totals that differ in counting it.
 */
using Xunit;
using static WeightSystem.Tests.World;

namespace WeightSystem.Tests
{
    [Collection("Mod")]
    public class BackpackContentsTests
    {
        [Fact]
        public void BagWeighsBackpacksWithTheirNestedContents()
        {
            ItemValue inner = Backpack("pgzBackpack1", Stack("resourceWood", 40));
            ItemValue outer = Backpack("ilubluchernihBackpack2", Stack("resourceIronFragment", 10), new ItemStack(inner, 1));

            // 10 × 0.4 + (1.5 + 4) = 9.5 kg inside, plus the bag itself, for two bags; an empty one weighs 1.5.
            Assert.Equal(9.5f, WeightCore.GetBackpackContentsWeight(outer), 4);
            Assert.Equal((1.5f + 9.5f) * 2 + 1.5f, WeightCore.CalculateBagTotalWeight(new Bag(new ItemStack(outer, 2), Stack("pgzBackpack3", 1))), 4);
        }

        [Fact]
        public void NestingPastDepthFiveAddsNothing()
        {
            ItemValue bag = Backpack("pgzBackpack4", Stack("resourceForgedIron", 1));
            for (int i = 0; i < 6; i++) bag = Backpack("pgzBackpack4", new ItemStack(bag, 1), Stack("resourceForgedIron", 1));

            // Six levels of contents, each one backpack (1.5) and one iron (1.0); the seventh's iron is not reached.
            Assert.Equal(1.5f + 6 * 2.5f, WeightCore.GetItemWeight(bag), 4);
        }

        [Fact]
        public void TooltipShowsStoredItems()
        {
            var info = new XUiC_ItemInfoWindow { itemStack = new ItemStack(Backpack("pgzBackpack5", Stack("resourceLead", 10)), 2) };

            Assert.Equal("pgzBackpack5\n\n[AAAAAA]Weight:[-] [FFFFFF]7.50 kg[-] [AAAAAA](Stored items: +6.0 kg) (Stack x2: [FFFFFF]15.0 kg[-])", PatchTests.Binding(info, "itemdescription"));
            Localization.ActiveLanguage = "Russian";
            try
            {
                info.itemStack.count = 1;
                Assert.Equal("pgzBackpack5\n\n[AAAAAA]Weight:[-] [FFFFFF]7.50 kg[-] [AAAAAA](Внутри: +6.0 kg)", PatchTests.Binding(info, "itemdescription"));
            }
            finally
            {
                Localization.ActiveLanguage = "English";
            }
        }

        [Fact]
        public void PlayerTotalCountsContentsInTheBagButNotInWornBackpacks()
        {
            var player = new EntityPlayer
            {
                bag = new Bag(new ItemStack(Backpack("pgzBackpack6", Stack("resourceCoal", 10)), 1)),
                equipment = { m_slots = new[] { Backpack("pgzBackpack6", Stack("resourceCoal", 50)) } }
            };

            Assert.Equal((1.5f + 2f) + 1.5f, WeightCore.CalculatePlayerTotalWeight(player), 4);
        }
    }
}
