/*
 * One test a job, through the patched game methods: the player update, the vehicle's effects,
 * physics, engine particles and pedals, and the windows and tooltip that show weights.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static WeightSystem.Tests.World;

namespace WeightSystem.Tests
{
    [Collection("Mod")]
    public class PatchTests
    {
        [Fact]
        public void PlayerUpdate_StoresWeightsAndTogglesVehicleOverweightBuff()
        {
            // 72 × 1.0 + 3 × 0.1 = 72.3 kg against 60: 12.3 over.
            var player = new EntityPlayerLocal { bag = new Bag(Stack("resourceForgedIron", 72), Stack("resourceWood", 3)) };
            EntityVehicle minibike = Vehicle("vehicleMinibike");
            minibike.bag = new Bag(Stack("resourceForgedIron", 170));
            player.AttachedToEntity = minibike;

            player.Update();

            EntityBuffs b = player.Buffs;
            // The player's bag holds 72 forged iron at 1.0 kg and 3 wood at 0.1 kg, so the stored
            // weight is 72.3 kg.
            Assert.Equal(72.3f, b.GetCustomVar("_currentWeight"), 3);
            Assert.Equal(60f, b.GetCustomVar("_maxWeight"));
            Assert.Equal(12.3f, b.GetCustomVar("_excessWeight"), 3);
            // 13 is the 12.3 kg excess rounded up to whole slots.
            Assert.Equal(13f, b.GetCustomVar("_encumberedslots"));
            Assert.Equal(12.3f / 42f, b.GetCustomVar("_encumbrance"), 3);
            // The minibike's bag is weighed separately from the player's: 170 forged iron at 1.0
            // kg each.
            Assert.Equal(170f, b.GetCustomVar("_vehicleCurrentWeight"));
            Assert.Equal(120f, b.GetCustomVar("_vehicleMaxWeight"));
            // 170 kg against the minibike's 120 kg limit leaves 50 kg over, and that load puts the
            // vehicle in overload tier 2 and adds the buff.
            Assert.Equal(50f, b.GetCustomVar("_vehicleExcessWeight"));
            Assert.Equal(2f, b.GetCustomVar("_vehicleOverloadTier"));
            Assert.True(b.HasBuff("buffVehicleOverweight"));

            // An empty bag on a second update has to reset the tier to 0 and take the buff off
            // again, so the buff follows the load both ways.
            minibike.bag = new Bag();
            player.Update();

            Assert.Equal(0f, b.GetCustomVar("_vehicleOverloadTier"));
            Assert.False(b.HasBuff("buffVehicleOverweight"));
        }

        [Fact]
        public void CalcEffects_ScalesSpeedTorqueAndFuelByOverload()
        {
            EntityVehicle minibike = Vehicle("vehicleMinibike");
            // 145 kg against the 120 kg limit is 25 kg over, so the expected factors match the 25
            // kg row of VehicleMultipliers_FollowTheBands.
            minibike.bag = new Bag(Stack("resourceForgedIron", 145));

            minibike.GetVehicle().CalcEffects();

            Assert.Equal(0.95f, minibike.GetVehicle().EffectVelocityMaxPer, 4);
            Assert.Equal(0.975f, minibike.GetVehicle().EffectMotorTorquePer, 4);
            Assert.Equal(1.075f, minibike.GetVehicle().EffectFuelUsePer, 4);
        }

        [Fact]
        public void PhysicsFixedUpdate_CutsGyrocopterClimb()
        {
            EntityVehicle gyro = Vehicle("vehicleGyrocopter");
            // 205 kg gives a lift factor of 0.725, the value the band theory gives for 75 kg over,
            // so the upward velocity of 2 is cut to 1.45.
            gyro.bag = new Bag(Stack("resourceForgedIron", 205));
            gyro.vehicleRB.velocity = new Vector3(0f, 2f, 0f);

            gyro.PhysicsFixedUpdate();

            Assert.Equal(2f * 0.725f, gyro.vehicleRB.velocity.y, 4);

            // At a critical load the climb is pulled 30% toward zero instead.
            gyro.bag = new Bag(Stack("resourceForgedIron", 330));
            // The velocity is not reset, so this call starts from the 1.45 left by the first one.
            // At 330 kg the 200 kg excess is critical, which is why 0.7 applies instead of a band
            // factor.
            gyro.PhysicsFixedUpdate();
            Assert.Equal(1.45f * 0.7f, gyro.vehicleRB.velocity.y, 4);
        }

        [Fact]
        public void CriticalLoad_ShowsEngineDamageAndSputtersEveryFourSeconds()
        {
            EntityVehicle minibike = Vehicle("vehicleMinibike");
            // 330 kg is 210 kg over the minibike's 120 kg, which is a critical load.
            minibike.bag = new Bag(Stack("resourceForgedIron", 330));
            minibike.hasDriver = true;
            minibike.GetVehicle().CurrentIsAccel = true;
            var engine = new VPEngine { vehicle = minibike.GetVehicle(), isRunning = true };
            minibike.GetVehicle().Parts["engine"] = engine;
            // With a deltaTime of 1, each PhysicsFixedUpdate call stands for one second. The three
            // silent calls followed by one sound on the fourth give the four-second sputter
            // interval.
            Time.deltaTime = 1f;

            for (int i = 0; i < 3; i++) minibike.PhysicsFixedUpdate();
            Assert.Empty(minibike.SoundsPlayed);
            minibike.PhysicsFixedUpdate();
            // Running the engine's particle update after physics is what turns on the damage
            // particle transforms that are checked below.
            engine.ParticleEffectUpdate();

            Assert.Equal(new[] { "Vehicles/Motorbike/motorbike_empty" }, minibike.SoundsPlayed);
            // The transforms are sorted because the test checks which ones are active, not the
            // order they were turned on in.
            Assert.Equal(new[] { "particleBroken", "particleDamaged" }, engine.ActiveTransforms.OrderBy(t => t));
        }

        [Fact]
        public void PedalsUpdate_ChargesExtraStaminaAndStopsTurbo()
        {
            EntityVehicle bicycle = Vehicle("vehicleBicycle");
            bicycle.bag = new Bag(Stack("resourceForgedIron", 190));
            Vehicle v = bicycle.GetVehicle();
            v.CurrentForwardVelocity = 3f;
            v.CurrentMotorTorquePercent = 1f;
            var rider = new EntityPlayer();
            bicycle.AttachedMainEntity = rider;
            var pedals = new VPPedals { vehicle = v, staminaDrain = 10f, staminaDrainTurbo = 30f };

            pedals.Update(0.02f);
            // With a factor of 1.25 over a 0.02 s step, the normal drain of 10 takes 10 × 1.25 ×
            // 0.02 = 0.25 stamina off the starting 100.
            Assert.Equal(100f - 10f * 1.25f * 0.02f, rider.Stamina, 4);
            // Without turbo the overload leaves CanTurbo alone.
            Assert.True(v.CanTurbo);

            v.IsTurbo = true;
            rider.Stats.Stamina.Value = 40f;
            // With turbo on, the turbo drain of 30 is used instead: 30 × 1.25 × 0.02 = 0.75 is
            // taken from 40, and turbo is turned off.
            pedals.Update(0.02f);
            Assert.Equal(40f - 30f * 1.25f * 0.02f, rider.Stamina, 4);
            Assert.False(v.CanTurbo);
        }

        [Fact]
        public void VehicleStatsWindow_AnswersCargoBindingsAndLabel()
        {
            EntityVehicle minibike = Vehicle("vehicleMinibike");
            minibike.bag = new Bag(Stack("resourceForgedIron", 100));
            var label = new XUiV_Label();
            // The weight label is reached through a child controller with the Id lblCargoWeight,
            // so it is written only when that child is present.
            var window = new XUiC_VehicleStats { xui = new XUi(), Children = { new XUiController { Id = "lblCargoWeight", ViewComponent = label } } };
            window.xui.Vehicle.CurrentVehicle = minibike;

            window.Update(0.02f);

            // 100 of 120 kg is about 83%, which is still green.
            Assert.Equal("[00FF00]100.0 / 120.0 kg[-]", label.Text);
            Assert.Equal("Cargo", Binding(window, "cargotitle"));
            Assert.Equal("[00FF00]100.0 / 120.0 kg[-]", Binding(window, "vehicleweight"));
            Assert.Equal("100.0", Binding(window, "cargoweightraw"));
            Assert.Equal("120.0", Binding(window, "cargomaxweightraw"));
            // Binding names the patch does not answer leave the value at the null that Binding
            // seeds.
            Assert.Null(Binding(window, "fuel"));
        }

        [Fact]
        public void VehicleStorageWindow_ShowsCargoAgainstBoundVehicleLimit()
        {
            // The armour lowers the limit to 700 − 25 = 675 kg and weighs 40 kg itself.
            EntityVehicle truck = Vehicle("vehicleTruck4x4", "modVehicleArmor");
            // 650 kg of iron plus 40 kg of armour gives 690 kg, which is 15 kg over the 675 kg
            // limit.
            truck.bag = new Bag(Stack("resourceForgedIron", 650));
            var label = new XUiV_Label();
            var storage = new XUiC_BagContainer
            {
                Bag = truck.bag,
                WindowGroup = new XUiWindowGroup { Controller = new XUiC_BagStorageWindowGroup { Entity = truck } },
                Children = { new XUiController { Id = "lblVehicleWeightDisplay", ViewComponent = label } }
            };

            storage.Update(0.02f);

            Assert.Equal("[FF5533]690.0 / 675.0 kg (+15.0)[-]", label.Text);
            Assert.Equal("[FF5533]690.0 / 675.0 kg (+15.0)[-]", Binding(storage, "bagweightdisplay"));
            // Without a window group there is no bound vehicle, so only the bag's 650 kg is shown,
            // against the 150 kg limit used when no vehicle is given. Because 650 is more than
            // three times 150, the text turns the darkest red.
            storage.WindowGroup = null;
            Assert.Equal("[FF1111]650.0 / 150.0 kg (+500.0)[-]", Binding(storage, "vehicleweightdisplay"));
        }

        [Fact]
        public void SetStacks_UnlocksSlotsThatEncumbranceLocked()
        {
            // Only one slot starts unlocked, yet all three stacks must come out unlocked after
            // SetStacks.
            var backpack = new XUiC_Backpack { UnlockedSlots = 1 };

            backpack.SetStacks(new[] { Stack("resourceWood", 1), Stack("resourceWood", 2), Stack("resourceWood", 3) });

            Assert.All(backpack.GetItemStackControllers(), c => Assert.False(c.AttributeLock));
        }

        [Fact]
        public void BackpackWindow_ShowsPlayerWeightInLabelAndBinding()
        {
            // 210 stone gives 52.5 kg, so each stone weighs 0.25 kg.
            var player = new EntityPlayerLocal { bag = new Bag(Stack("resourceStone", 210)) };
            var label = new XUiV_Label();
            var window = new XUiC_BackpackWindow { xui = new XUi(), Children = { new XUiController { Id = "lblWeightDisplay", ViewComponent = label } } };
            window.xui.playerUI.entityPlayer = player;

            window.Update(0.02f);

            // 52.5 of 60 is 87.5%, which is above the 85% mark where the text turns yellow.
            Assert.Equal("[FFFF00]52.5 / 60.0 kg[-]", label.Text);
            Assert.Equal("[FFFF00]52.5 / 60.0 kg[-]", Binding(window, "playerweight"));
        }

        [Fact]
        public void ItemTooltip_AppendsUnitAndStackWeight()
        {
            var info = new XUiC_ItemInfoWindow { itemStack = Stack("resourceLead", 5) };

            // Five lead at 0.60 kg each make 3.0 kg for the stack.
            Assert.Equal("resourceLead\n\n[AAAAAA]Weight:[-] [FFFFFF]0.60 kg[-] [AAAAAA](Stack x5: [FFFFFF]3.0 kg[-])", Binding(info, "itemdescription"));
            // With a count of 1 the stack part is dropped and only the unit weight is shown.
            info.itemStack.count = 1;
            Assert.Equal("resourceLead\n\n[AAAAAA]Weight:[-] [FFFFFF]0.60 kg[-]", Binding(info, "itemdescription"));
        }

        /// <summary>
        /// Reads one UI binding through the controller's own GetBindingValueInternal, starting from
        /// null, so an unanswered name returns null.
        /// </summary>
        internal static string Binding(XUiController controller, string name)
        {
            string value = null;
            controller.GetBindingValueInternal(ref value, name);
            return value;
        }
    }
}
