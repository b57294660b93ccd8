/*
 * The rules that the jobs rest on: the base weight's order, the vehicle limit, the overload
 * bands, the two weight labels and the player limit.
 */
using Xunit;
using static WeightSystem.Tests.World;

namespace WeightSystem.Tests
{
    [Collection("Mod")]
    public class WeightCoreTests
    {
        private static float BaseWeight(string name)
        {
            // Each call builds a new ItemValue, so the only state that carries over between calls
            // is the per-type cache.
            return WeightCore.GetItemBaseWeight(new ItemValue(name));
        }

        [Fact]
        public void ItemBaseWeight_TableThenPaperThenKeywordsThenBlockThenWeightThenDefault()
        {
            // These item classes are set up before they are first weighed, because base weights
            // are cached by type.
            ItemClass.GetItemClass("recipeTestBlock").Block = true;
            ItemClass.GetItemClass("testHeavyBlock").Block = true;
            ItemClass.GetItemClass("testHeavyBlock").BlockWeight = 20;
            ItemClass.GetItemClass("testHollowBlock").Block = true;
            ItemClass.GetItemClass("testWeighedItem").Weight = 10;
            ItemClass.GetItemClass("gunTestPistolBlock").Block = true;

            Assert.Equal(0.045f, BaseWeight("ammoShotgunShell"));
            // This name is not in the table, so the 0.025 kg comes from the keyword rule.
            Assert.Equal(0.025f, BaseWeight("ammoTestDart"));
            Assert.Equal(0.05f, BaseWeight("foodTestRecipeCard"));
            // Although this item is flagged as a block, the recipe/paper rule comes first and
            // gives 0.05 kg.
            Assert.Equal(0.05f, BaseWeight("recipeTestBlock"));
            Assert.Equal(1.2f, BaseWeight("modGunTestDrumMagazine"));
            Assert.Equal(40f, BaseWeight("modVehicleTestArmor"));
            // Although this item is flagged as a block, its gun keyword comes first and gives 3.5
            // kg.
            Assert.Equal(3.5f, BaseWeight("gunTestPistolBlock"));
            // A block with a BlockWeight of 20 weighs 1.0 kg, while the hollow block below, with
            // no BlockWeight set, weighs 0.5 kg.
            Assert.Equal(1.0f, BaseWeight("testHeavyBlock"));
            Assert.Equal(0.5f, BaseWeight("testHollowBlock"));
            // An item with a Weight of 10 weighs 1.0 kg.
            Assert.Equal(1.0f, BaseWeight("testWeighedItem"));
            // An item that no rule matches falls back to the 0.2 kg default.
            Assert.Equal(0.2f, BaseWeight("testPlainItem"));
            // An ItemValue with no type weighs nothing.
            Assert.Equal(0f, WeightCore.GetItemBaseWeight(new ItemValue()));

            // Cached by type: later changes to the item's data do not reach it.
            ItemClass.GetItemClass("testPlainItem").Weight = 50;
            Assert.Equal(0.2f, BaseWeight("testPlainItem"));
        }

        [Fact]
        public void VehicleMaxCarryWeight_TableKeywordsModsAndFloor()
        {
            // The armour's −25 kg, seen in the storage-window test, leaves modVehicleStorage
            // adding 40 kg here.
            Assert.Equal(715f, WeightCore.GetVehicleMaxCarryWeight(Vehicle("vehicleTruck4x4", "modVehicleStorage", "modVehicleArmor")));
            // These test names are not in the table, so each limit comes from a keyword in the
            // name.
            Assert.Equal(40f, WeightCore.GetVehicleMaxCarryWeight(Vehicle("vehicleTestBmxBike")));
            Assert.Equal(220f, WeightCore.GetVehicleMaxCarryWeight(Vehicle("vehicleTestMotorbike")));
            Assert.Equal(700f, WeightCore.GetVehicleMaxCarryWeight(Vehicle("vehicleTestSportsCar")));
            Assert.Equal(130f, WeightCore.GetVehicleMaxCarryWeight(Vehicle("vehicleTestHeli")));
            Assert.Equal(150f, WeightCore.GetVehicleMaxCarryWeight(Vehicle("vehicleTestBoat")));
            // Without a vehicle the limit is 150 kg.
            Assert.Equal(150f, WeightCore.GetVehicleMaxCarryWeight(null));
            // A vehicle with no Vehicle object is still recognised by its entity class name.
            Assert.Equal(220f, WeightCore.GetVehicleMaxCarryWeight(new EntityVehicle { EntityClass = new EntityClass { entityClassName = "vehicleMotorcycle" } }));

            // Unlisted storage mods add by the running total: 120 + 40 = 160, + 40 = 200, + 60.
            Assert.Equal(260f, WeightCore.GetVehicleMaxCarryWeight(Vehicle("vehicleMinibike", "modTestStorageA", "modTestStorageB", "modTestStorageC")));
            // The armour's cut is held at a floor of 20 kg.
            Assert.Equal(20f, WeightCore.GetVehicleMaxCarryWeight(Vehicle("vehicleBicycle", "modVehicleArmor")));
        }

        [Fact]
        public void VehicleCargoWeight_CountsBagAndInstalledMods()
        {
            EntityVehicle truck = Vehicle("vehicleTruck4x4", "modVehicleArmor", "modVehicleStorage");
            truck.bag = new Bag(Stack("resourceScrapIron", 20));

            // 20 scrap iron at 0.35 kg each is 7 kg. The installed armour adds 40 kg and the
            // storage mod 10 kg, so mods count as cargo.
            Assert.Equal(7f + 40f + 10f, WeightCore.CalculateVehicleCargoWeight(truck), 4);
        }

        [Theory]
        [InlineData(0f, 1f, 1f, 1f, 1f, 1f, false)]
        [InlineData(25f, 0.95f, 0.975f, 1.075f, 0.925f, 1.125f, false)]
        [InlineData(75f, 0.825f, 0.875f, 1.5f, 0.725f, 1.6f, false)]
        [InlineData(150f, 0.65f, 0.65f, 2.25f, 0.35f, 2.25f, false)]
        [InlineData(200f, 0.3f, 0.3f, 3f, 0.05f, 3f, true)]
        public void VehicleMultipliers_FollowTheBands(float excess, float speed, float torque, float fuel, float lift, float stamina, bool critical)
        {
            // No vehicle is passed, so each row checks the factors for one excess value, and 200
            // kg is the only row marked critical.
            WeightCore.VehicleOverloadMultipliers m = WeightCore.GetVehicleMultipliers(null, excess);

            Assert.Equal(speed, m.SpeedMultiplier, 4);
            Assert.Equal(torque, m.TorqueMultiplier, 4);
            Assert.Equal(fuel, m.FuelMultiplier, 4);
            Assert.Equal(lift, m.GyroLiftMultiplier, 4);
            Assert.Equal(stamina, m.BicycleStaminaMultiplier, 4);
            Assert.Equal(critical, m.IsCritical);
        }

        [Fact]
        public void WeightStrings_ColourAndSuffixByLoad()
        {
            Assert.Equal("[00FF00]84.0 / 100.0 kg[-]", WeightCore.FormatVehicleWeightString(84f, 100f));
            // The colour turns from green to yellow at 85% of the limit, between 84 and 85 out of
            // 100.
            Assert.Equal("[FFFF00]85.0 / 100.0 kg[-]", WeightCore.FormatVehicleWeightString(85f, 100f));
            Assert.Equal("[FF5533]299.0 / 100.0 kg (+199.0)[-]", WeightCore.FormatVehicleWeightString(299f, 100f));
            Assert.Equal("[FF5533]299.5 / 100.0 kg (+199.5)[-]", WeightCore.FormatVehicleWeightString(299.5f, 100f));
            // At three times the limit the colour turns to the darkest red, while 299.5 kg is
            // still the lighter red.
            Assert.Equal("[FF1111]300.0 / 100.0 kg (+200.0)[-]", WeightCore.FormatVehicleWeightString(300f, 100f));

            Assert.Equal("[00FF00]50.0 / 60.0 kg[-]", WeightCore.FormatWeightString(50f, 60f));
            // A load exactly at the limit is yellow, and any load over it is red and marked with
            // (!).
            Assert.Equal("[FFFF00]60.0 / 60.0 kg[-]", WeightCore.FormatWeightString(60f, 60f));
            Assert.Equal("[FF3333]60.5 / 60.0 kg (!)[-]", WeightCore.FormatWeightString(60.5f, 60f));

            // The unit text is read from the xuiWeightKg localisation key, and the finally block
            // removes it so that later tests see kg again.
            Localization.Texts["xuiWeightKg"] = "кг";
            try
            {
                Assert.Equal("[00FF00]1.0 / 60.0 кг[-]", WeightCore.FormatWeightString(1f, 60f));
            }
            finally
            {
                Localization.Texts.Remove("xuiWeightKg");
            }
        }

        [Fact]
        public void PlayerMaxCarryWeight_PerkFirstBackpackAndPockets()
        {
            var player = new EntityPlayer();
            player.Progression.Values["perkPackMule"] = new ProgressionValue { Level = 9 };
            player.equipment.m_slots = new[]
            {
                new ItemValue("armorTestVest", new ItemValue("modArmorTestQuadPocket"), new ItemValue("modArmorTestPocket"), new ItemValue()),
                new ItemValue("pgzBackpack2", new ItemValue("modArmorTripleStoragePocket")),
                new ItemValue("ilubluchernihBackpack7"),
                new ItemValue("pgzBackpack7Plus")
            };

            // 60 + 5 × 4 + 20 (first backpack only) + 4 + 1 + 3.
            Assert.Equal(108f, WeightCore.GetPlayerMaxCarryWeight(player));
            // Without a player the limit is the 60 kg base.
            Assert.Equal(60f, WeightCore.GetPlayerMaxCarryWeight(null));
        }

        [Fact]
        public void ItemCustomCarryBonus_PropertyThenArtifactThenEffects()
        {
            // These properties are set before each item's bonus is read for the first time.
            ItemClass.GetItemClass("testPropertyBelt").Properties.Values["CarryWeightBonus"] = "7.5";
            ItemClass.GetItemClass("testCursedBelt").Properties.Values["WeightCapacity"] = "-3";
            // A WeightCapacity value that is not a number is dropped, and the artifact gets 15 kg.
            ItemClass.GetItemClass("artifactTestGoldfish").Properties.Values["WeightCapacity"] = "heavy";
            ItemClass effectBelt = ItemClass.GetItemClass("testEffectBelt");
            // Only the first value of each CarryCapacity effect counts, and effects of other types
            // are skipped, so the bonus is 3 + 4 = 7.
            effectBelt.Effects.EffectGroups.Add(new MinEffectGroup { PassiveEffects = { new PassiveEffect { Type = PassiveEffects.CarryCapacity, Values = new[] { 3f, 100f } } } });
            effectBelt.Effects.EffectGroups.Add(new MinEffectGroup { PassiveEffects = { new PassiveEffect { Type = PassiveEffects.CarryCapacity, Values = new[] { 4f } }, new PassiveEffect { Type = PassiveEffects.None, Values = new[] { 50f } } } });

            Assert.Equal(7.5f, WeightCore.GetItemCustomCarryBonus(new ItemValue("testPropertyBelt")));
            Assert.Equal(-3f, WeightCore.GetItemCustomCarryBonus(new ItemValue("testCursedBelt")));
            Assert.Equal(15f, WeightCore.GetItemCustomCarryBonus(new ItemValue("artifactTestGoldfish")));
            // These two items have no property set, so their 10 kg and 5 kg bonuses come from
            // their names alone.
            Assert.Equal(10f, WeightCore.GetItemCustomCarryBonus(new ItemValue("ph_testGravi")));
            Assert.Equal(5f, WeightCore.GetItemCustomCarryBonus(new ItemValue("stalkerTestRock")));
            Assert.Equal(7f, WeightCore.GetItemCustomCarryBonus(new ItemValue("testEffectBelt")));
            Assert.Equal(0f, WeightCore.GetItemCustomCarryBonus(new ItemValue("testPlainBelt")));

            var player = new EntityPlayer { equipment = { m_slots = new[] { new ItemValue("testPlainBelt", new ItemValue("testPropertyBelt")) } } };
            // The plain belt adds nothing, but the modded belt fitted inside it adds 7.5 kg, so
            // the limit is 60 + 7.5 = 67.5 kg.
            Assert.Equal(67.5f, WeightCore.GetPlayerMaxCarryWeight(player));
        }

        [Fact]
        public void PlayerMaxCarryWeight_AddsSteroidsAndBothBonusVariables()
        {
            EntityBuffs.Defined.Add("buffDrugSteroids");
            var player = new EntityPlayer();
            player.Buffs.AddBuff("buffDrugSteroids", -1, true, false, -1f);
            player.Buffs.SetCustomVar("$weightBonus", 5f, true);
            player.Buffs.SetCustomVar("$extraCarryWeight", 2.5f, true);

            // 167.5 − 60 − 5 − 2.5 leaves 100 kg from the steroids buff, and both bonus variables
            // are added to that.
            Assert.Equal(167.5f, WeightCore.GetPlayerMaxCarryWeight(player));
        }
    }
}
