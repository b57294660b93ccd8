/*
 * Applies carrying-weight rules by patching the game with Harmony, and every weight figure comes
 * from WeightCore. On each frame the local player's update works out the player's and the
 * vehicle's load, stores it as buff custom variables, and adds or removes the vehicle-overweight
 * buff. The vehicle stat, physics, pedal and engine-particle postfixes read the same vehicle
 * excess weight. They use it to cut speed, torque and lift, raise fuel and stamina cost, and show
 * engine damage effects. The UI patches either answer weight bindings in prefixes, which skips the
 * original getter, or rewrite named labels after a window's Update, and an item-info postfix
 * appends per-unit and per-stack weight to the description. Nearly every patch wraps its work in
 * an empty catch, so an exception silently ends that call.
 */
using System;
using System.Globalization;
using HarmonyLib;
using UnityEngine;

namespace WeightSystem
{
    // ИЗОЛИРОВАННЫЙ ПЛАТФОРМЕННЫЙ СЛОЙ: Патчи исключительно для Обычных Игроков (EntityPlayerLocal)
    [HarmonyPatch(typeof(EntityPlayerLocal), "Update")]
    [HarmonyPriority(Priority.Last)]
    public class EntityPlayerLocal_WeightUpdate_Patch
    {
        /// <summary>
        /// Runs after the player's Update. Priority.Last makes Harmony run it after other postfixes
        /// on this method, so the values written here are the last ones set in that update.
        /// </summary>
        public static void Postfix(EntityPlayerLocal __instance)
        {
            // A dead player or a missing bag skips the whole update, so the stored variables keep
            // their last values until the player is alive with a bag again.
            if (__instance == null || __instance.IsDead() || __instance.bag == null) return;

            try
            {
                float totalWeight = WeightCore.CalculatePlayerTotalWeight(__instance);
                float maxWeight = WeightCore.GetPlayerMaxCarryWeight(__instance);
                // Excess is never negative: a total of 80 against a max of 100 gives 0, not -20.
                float excessWeight = Mathf.Max(0.0f, totalWeight - maxWeight);
                
                float encumbrance = 0.0f;
                // Slots are the excess rounded up to whole units, so an excess of 12.3 gives 13,
                // and no excess gives 0.
                int encumberedSlots = Mathf.CeilToInt(excessWeight);
                if (excessWeight > 0.0f && maxWeight > 0.0f)
                {
                    // Encumbrance is the excess as a share of 70% of max, clamped to 0.05..0.65.
                    // With max 100 and total 130 it is 30/70 ≈ 0.43; an excess of 0.5 gives 0.007,
                    // raised to 0.05; an excess of 100 gives 1.43, capped at 0.65. The maxWeight >
                    // 0 check avoids dividing by zero and leaves encumbrance at 0.
                    encumbrance = Mathf.Clamp(excessWeight / (maxWeight * 0.7f), 0.05f, 0.65f);
                }

                // These variables are rewritten on every frame, so anything reading them sees the
                // weight from this update.
                __instance.Buffs.SetCustomVar("_encumbrance", encumbrance, true);
                __instance.Buffs.SetCustomVar("_encumberedslots", encumberedSlots, true);
                __instance.Buffs.SetCustomVar("_currentWeight", totalWeight, true);
                __instance.Buffs.SetCustomVar("_maxWeight", maxWeight, true);
                __instance.Buffs.SetCustomVar("_excessWeight", excessWeight, true);

                // Обработка перегруза транспортного средства: уровень перегруза по порогам 0 / 50 / 100 / 200 кг
                EntityVehicle currentVehicle = __instance.AttachedToEntity as EntityVehicle;
                if (currentVehicle != null)
                {
                    // The vehicle figures come from WeightCore, and the tiers below follow
                    // vExcess: 75 gives tier 2, exactly 100 gives tier 3, and 0 or less gives 0.
                    WeightCore.GetVehicleOverloadData(currentVehicle, out float vCurrent, out float vMax, out float vExcess);
                    int vehicleOverloadTier = 0;
                    if (vExcess >= 200f)
                    {
                        vehicleOverloadTier = 4;
                    }
                    else if (vExcess >= 100f)
                    {
                        vehicleOverloadTier = 3;
                    }
                    else if (vExcess >= 50f)
                    {
                        vehicleOverloadTier = 2;
                    }
                    else if (vExcess > 0f)
                    {
                        vehicleOverloadTier = 1;
                    }

                    // Vehicle variables are only written while the player is seated, so after
                    // leaving they keep their last values, while the buff is removed below.
                    __instance.Buffs.SetCustomVar("_vehicleCurrentWeight", vCurrent, true);
                    __instance.Buffs.SetCustomVar("_vehicleMaxWeight", vMax, true);
                    __instance.Buffs.SetCustomVar("_vehicleExcessWeight", vExcess, true);
                    __instance.Buffs.SetCustomVar("_vehicleOverloadTier", vehicleOverloadTier, true);

                    if (vExcess > 0f)
                    {
                        // The HasBuff check stops the buff from being added again on every frame
                        // while the vehicle stays overloaded.
                        if (!__instance.Buffs.HasBuff("buffVehicleOverweight"))
                        {
                            __instance.Buffs.AddBuff("buffVehicleOverweight", -1, true, false, -1f);
                        }
                    }
                    else if (__instance.Buffs.HasBuff("buffVehicleOverweight"))
                    {
                        __instance.Buffs.RemoveBuff("buffVehicleOverweight", -1, true);
                    }
                }
                else if (__instance.Buffs.HasBuff("buffVehicleOverweight"))
                {
                    __instance.Buffs.RemoveBuff("buffVehicleOverweight", -1, true);
                }
            }
            catch { }
        }
    }

    // ИЗОЛИРОВАННЫЙ ПЛАТФОРМЕННЫЙ СЛОЙ: Патчи логики характеристик управления транспортом
    [HarmonyPatch(typeof(Vehicle), "CalcEffects")]
    [HarmonyPriority(Priority.Last)]
    public class Vehicle_CalcEffects_Patch
    {
        /// <summary>
        /// Scales the vehicle's effect percentages after the game has computed them in CalcEffects,
        /// and only when the vehicle is over its limit. With no excess the game's values stand
        /// unchanged.
        /// </summary>
        public static void Postfix(Vehicle __instance)
        {
            try
            {
                if (__instance == null || __instance.entity == null) return;
                WeightCore.GetVehicleOverloadData(__instance.entity, out _, out _, out float excessWeight);
                if (excessWeight <= 0f) return;

                WeightCore.VehicleOverloadMultipliers m = WeightCore.GetVehicleMultipliers(__instance.entity, excessWeight);
                // Each multiplier comes from GetVehicleMultipliers for this vehicle and excess;
                // for example, a speed multiplier of 0.8 turns an EffectVelocityMaxPer of 1.0 into
                // 0.8.
                __instance.EffectVelocityMaxPer     *= m.SpeedMultiplier;
                __instance.EffectMotorTorquePer     *= m.TorqueMultiplier;
                __instance.EffectFuelUsePer         *= m.FuelMultiplier;
            }
            catch { }
        }
    }

    // ИЗОЛИРОВАННЫЙ ПЛАТФОРМЕННЫЙ СЛОЙ: Патчи физики перегруженного транспорта
    [HarmonyPatch(typeof(EntityVehicle), "PhysicsFixedUpdate")]
    [HarmonyPriority(Priority.Last)]
    public class EntityVehicle_PhysicsFixedUpdate_Patch
    {
        /// <summary>
        /// The timer is static, so this one value counts time for every vehicle the postfix runs on
        /// rather than one per vehicle.
        /// </summary>
        private static float _sputterTimer = 0f;

        /// <summary>
        /// Runs after each physics step of a vehicle that has a rigidbody, and returns early unless
        /// its cargo exceeds the limit.
        /// </summary>
        public static void Postfix(EntityVehicle __instance)
        {
            try
            {
                if (__instance == null || __instance.vehicleRB == null) return;

                WeightCore.GetVehicleOverloadData(__instance, out _, out _, out float excessWeight);
                if (excessWeight <= 0f)
                {
                    return;
                }

                WeightCore.VehicleOverloadMultipliers m = WeightCore.GetVehicleMultipliers(__instance, excessWeight);
                Vehicle vehicleData = __instance.GetVehicle();
                // The name falls back from the vehicle's name to the entity class name and finally
                // to an empty string, so the IndexOf checks never see null.
                string vName = vehicleData?.GetName() ?? __instance.EntityClass?.entityClassName ?? "";
                // Any name containing Gyro or Copter, in any letter case, gets the lift handling
                // below.
                bool isGyro = (vName.IndexOf("Gyro", StringComparison.OrdinalIgnoreCase) >= 0 || vName.IndexOf("Copter", StringComparison.OrdinalIgnoreCase) >= 0);

                // 1. ПРИНУДИТЕЛЬНОЕ СНИЖЕНИЕ ВЫСОТЫ И ТЯГИ ВИНТОКРЫЛЕГО ТРАНСПОРТА
                if (isGyro)
                {
                    Vector3 currentVel = __instance.vehicleRB.velocity;
                    // At 200 or more excess, upward speed is pulled 30% toward zero on each step,
                    // so 2.0 becomes 1.4 and then 0.98. The pull stops once upward speed is 0.05
                    // or less, which holds climbing near zero.
                    if (excessWeight >= 200f)
                    {
                        if (currentVel.y > 0.05f)
                        {
                            currentVel.y = Mathf.Lerp(currentVel.y, 0f, 0.3f);
                            __instance.vehicleRB.velocity = currentVel;
                        }
                    }
                    else if (excessWeight >= 50f && currentVel.y > 0f)
                    {
                        // Between 50 and 200 excess, only rising speed is scaled by
                        // GyroLiftMultiplier, again on each step; falling speed and loads under 50
                        // are left alone.
                        currentVel.y *= m.GyroLiftMultiplier;
                        __instance.vehicleRB.velocity = currentVel;
                    }
                }

                // 2. АВТОНОМНАЯ СИСТЕМА ВИЗУАЛЬНЫХ СПУТЕРИНГОВ И АУДИО-ПРЕДУПРЕЖДЕНИЙ
                if (m.IsCritical && __instance.hasDriver && vehicleData != null)
                {
                    // FindPart's result ends up null when there is no engine part or the part is
                    // not a VPEngine, and then no effects are shown.
                    VPEngine engine = vehicleData.FindPart("engine") as VPEngine;

                    if (engine != null && engine.isRunning)
                    {
                        // Эффекты повреждённого двигателя
                        engine.SetTransformActive("particleDamaged", true);
                        engine.SetTransformActive("particleBroken", true);

                        // The timer only advances while a driver is in, the engine runs and the
                        // load is critical. The sound plays once 4 seconds have gathered and the
                        // vehicle is accelerating, and then the count restarts from zero.
                        _sputterTimer += Time.deltaTime;
                        
                        // Звук чиха (спуттеринга) воспроизводится не чаще чем каждые 4 секунды при разгоне
                        if (_sputterTimer >= 4f && vehicleData.CurrentIsAccel)
                        {
                            _sputterTimer = 0f;
                            // Проигрывание звука чиханья двигателя
                            string sputterSound = isGyro ? "Vehicles/Gyrocopter/gyrocopter_sputter" : "Vehicles/Motorbike/motorbike_empty";
                            __instance.PlayOneShot(sputterSound, false, false, false, null, 1f);
                        }
                    }
                }
            }
            catch { }
        }
    }

    // ИЗОЛИРОВАННЫЙ ПЛАТФОРМЕННЫЙ СЛОЙ: Расход выносливости на перегруженных велосипедах
    [HarmonyPatch(typeof(VPPedals), "Update")]
    [HarmonyPriority(Priority.Last)]
    public class VPPedals_Update_Patch
    {
        /// <summary>
        /// Charges extra stamina to the rider of an overloaded pedal vehicle, scaled by the frame's
        /// deltaTime so the cost follows elapsed time rather than frame count.
        /// </summary>
        public static void Postfix(VPPedals __instance, float deltaTime)
        {
            try
            {
                if (__instance == null || __instance.vehicle == null || __instance.vehicle.entity == null) return;
                EntityAlive player = __instance.vehicle.entity.AttachedMainEntity as EntityAlive;
                if (player == null) return;

                WeightCore.GetVehicleOverloadData(__instance.vehicle.entity, out _, out _, out float excessWeight);

                if (excessWeight > 0f)
                {
                    WeightCore.VehicleOverloadMultipliers m = WeightCore.GetVehicleMultipliers(__instance.vehicle.entity, excessWeight);

                    // Дополнительный расход выносливости при езде с перегрузом
                    if (m.BicycleStaminaMultiplier > 1.0f && __instance.vehicle.CurrentForwardVelocity > 0.05f && __instance.vehicle.CurrentMotorTorquePercent > 0f)
                    {
                        // Only the part of the multiplier above 1 is charged here, at the turbo
                        // drain rate while turbo is on. For example, a drain of 10, a multiplier
                        // of 1.5 and a deltaTime of 0.02 give 10 × 0.5 × 0.02 = 0.1 stamina. The
                        // rider must be moving forward faster than 0.05 with torque above 0.
                        float extraCost = (__instance.vehicle.IsTurbo ? __instance.staminaDrainTurbo : __instance.staminaDrain) * (m.BicycleStaminaMultiplier - 1.0f) * deltaTime;
                        player.AddStamina(-extraCost);
                    }

                    // At 100 or more excess with stamina under half of its max, turbo is switched
                    // off, and nothing in this patch sets CanTurbo back to true.
                    if (excessWeight >= 100f && player.Stamina < player.Stats.Stamina.Max * 0.5f)
                    {
                        __instance.vehicle.CanTurbo = false;
                    }
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// Runs after the engine decides its particle state. At 200 or more excess on a running engine,
    /// it turns the damaged and broken effects on over whatever the original chose.
    /// </summary>
    [HarmonyPatch(typeof(VPEngine), "ParticleEffectUpdate")]
    [HarmonyPriority(Priority.Last)]
    public class VPEngine_ParticleEffectUpdate_Patch
    {
        public static void Postfix(VPEngine __instance)
        {
            try
            {
                if (__instance == null || __instance.vehicle == null || __instance.vehicle.entity == null) return;
                if (!__instance.isRunning) return;

                WeightCore.GetVehicleOverloadData(__instance.vehicle.entity, out _, out _, out float excessWeight);

                if (excessWeight >= 200f)
                {
                    __instance.SetTransformActive("particleDamaged", true);
                    __instance.SetTransformActive("particleBroken", true);
                }
            }
            catch { }
        }
    }

    // ИЗОЛИРОВАННЫЙ ПЛАТФОРМЕННЫЙ СЛОЙ: Транспортный UI-слой
    [HarmonyPatch(typeof(XUiC_VehicleStats), "GetBindingValueInternal")]
    public class XUiC_VehicleStats_WeightBinding_Patch
    {
        /// <summary>
        /// Answers cargo-related bindings for the vehicle window: returning false skips the
        /// original getter, and __result true marks the value as handled. Any other binding name,
        /// no vehicle, or an exception returns true, so the game computes the value itself.
        /// </summary>
        public static bool Prefix(XUiC_VehicleStats __instance, ref string value, string bindingName, ref bool __result)
        {
            try
            {
                EntityVehicle vehicle = __instance.xui?.Vehicle?.CurrentVehicle;
                if (vehicle != null)
                {
                    WeightCore.GetVehicleOverloadData(vehicle, out float vCurrent, out float vMax, out _);
                    if (bindingName == "cargotitle" || bindingName == "weighttitle")
                    {
                        value = Localization.Get("xuiCargo");
                        // Localization may hand back an empty string or the key itself when no
                        // text exists, and both cases fall back to the English word.
                        if (string.IsNullOrEmpty(value) || value == "xuiCargo") value = "Cargo";
                        __result = true;
                        return false;
                    }
                    if (bindingName == "cargoweightdisplay" || bindingName == "vehicleweightdisplay" || bindingName == "vehicleweight")
                    {
                        value = WeightCore.FormatVehicleWeightString(vCurrent, vMax);
                        __result = true;
                        return false;
                    }
                    if (bindingName == "cargoweightraw")
                    {
                        // Raw values use invariant culture with one decimal, so 12.345 is written
                        // as 12.3 with a dot in every language.
                        value = vCurrent.ToString("F1", CultureInfo.InvariantCulture);
                        __result = true;
                        return false;
                    }
                    if (bindingName == "cargomaxweightraw")
                    {
                        value = vMax.ToString("F1", CultureInfo.InvariantCulture);
                        __result = true;
                        return false;
                    }
                }
            }
            catch { }
            return true;
        }
    }

    [HarmonyPatch(typeof(XUiC_VehicleStats), "Update")]
    [HarmonyPriority(Priority.Last)]
    public class XUiC_VehicleStats_WeightUpdate_Patch
    {
        /// <summary>
        /// Writes the formatted weight into the lblCargoWeight label after each window update. The
        /// text is only assigned when it differs, so an unchanged label is not reassigned on every
        /// frame.
        /// </summary>
        public static void Postfix(XUiC_VehicleStats __instance)
        {
            try
            {
                EntityVehicle vehicle = __instance.xui?.Vehicle?.CurrentVehicle;
                if (vehicle != null)
                {
                    WeightCore.GetVehicleOverloadData(vehicle, out float vCurrent, out float vMax, out _);
                    string formattedWeight = WeightCore.FormatVehicleWeightString(vCurrent, vMax);
                    
                    var label = __instance.GetChildById("lblCargoWeight")?.ViewComponent as XUiV_Label;
                    if (label != null && label.Text != formattedWeight) label.Text = formattedWeight;
                }
            }
            catch { }
        }
    }

    [HarmonyPatch(typeof(XUiC_BagContainer), "GetBindingValueInternal")]
    public class XUiC_BagContainer_WeightBinding_Patch
    {
        /// <summary>
        /// Answers the two bag-weight bindings whenever the bag exists; every other case returns
        /// true and the original getter runs.
        /// </summary>
        public static bool Prefix(XUiC_BagContainer __instance, ref string _value, string _bindingName, ref bool __result)
        {
            if (_bindingName == "vehicleweightdisplay" || _bindingName == "bagweightdisplay")
            {
                if (__instance.Bag != null)
                {
                    // The maximum comes from the storage window group's entity. When the group is
                    // not a bag storage group or its entity is not a vehicle, the fixed 150 is
                    // used as the maximum. A bound vehicle's weight is its whole cargo, installed
                    // mods included, as in the vehicle stats window.
                    EntityVehicle boundVehicle = (__instance.WindowGroup?.Controller as XUiC_BagStorageWindowGroup)?.Entity as EntityVehicle;
                    float cargoWeight = (boundVehicle != null) ? WeightCore.CalculateVehicleCargoWeight(boundVehicle) : WeightCore.CalculateBagTotalWeight(__instance.Bag);
                    float maxW = (boundVehicle != null) ? WeightCore.GetVehicleMaxCarryWeight(boundVehicle) : 150f;
                    
                    _value = WeightCore.FormatVehicleWeightString(cargoWeight, maxW);
                    __result = true;
                    return false;
                }
            }
            return true;
        }
    }

    [HarmonyPatch(typeof(XUiC_BagContainer), "Update")]
    [HarmonyPriority(Priority.Last)]
    public class XUiC_BagContainer_WeightUpdate_Patch
    {
        /// <summary>
        /// Writes the same weight as the binding prefix to lblVehicleWeightDisplay on each update,
        /// with the same fallback of 150 when no vehicle is bound.
        /// </summary>
        public static void Postfix(XUiC_BagContainer __instance)
        {
            try
            {
                if (__instance.Bag != null)
                {
                    var label = __instance.GetChildById("lblVehicleWeightDisplay")?.ViewComponent as XUiV_Label;
                    if (label != null)
                    {
                        EntityVehicle boundVehicle = (__instance.WindowGroup?.Controller as XUiC_BagStorageWindowGroup)?.Entity as EntityVehicle;
                        float cargoWeight = (boundVehicle != null) ? WeightCore.CalculateVehicleCargoWeight(boundVehicle) : WeightCore.CalculateBagTotalWeight(__instance.Bag);
                        float maxW = (boundVehicle != null) ? WeightCore.GetVehicleMaxCarryWeight(boundVehicle) : 150f;
                        
                        string formattedWeight = WeightCore.FormatVehicleWeightString(cargoWeight, maxW);
                        if (label.Text != formattedWeight) label.Text = formattedWeight;
                    }
                }
            }
            catch { }
        }
    }

    [HarmonyPatch(typeof(XUiC_Backpack), "SetStacks")]
    [HarmonyPriority(Priority.Last)]
    public class XUiC_Backpack_SetStacks_Patch
    {
        /// <summary>
        /// After the backpack fills its stack controllers, clears AttributeLock on every controller
        /// that has it set, skipping null entries.
        /// </summary>
        public static void Postfix(XUiC_Backpack __instance)
        {
            try
            {
                XUiC_ItemStack[] itemStackControllers = __instance.GetItemStackControllers();
                if (itemStackControllers != null)
                {
                    for (int i = 0; i < itemStackControllers.Length; i++)
                    {
                        if (itemStackControllers[i] != null && itemStackControllers[i].AttributeLock)
                        {
                            itemStackControllers[i].AttributeLock = false;
                        }
                    }
                }
            }
            catch { }
        }
    }

    [HarmonyPatch(typeof(XUiC_BackpackWindow), "Update")]
    [HarmonyPriority(Priority.Last)]
    public class XUiC_BackpackWindow_WeightUpdate_Patch
    {
        /// <summary>
        /// Recomputes the player's weight on each update and writes it to lblWeightDisplay only
        /// when the text has changed. It uses FormatWeightString, unlike the vehicle windows.
        /// </summary>
        public static void Postfix(XUiC_BackpackWindow __instance)
        {
            try
            {
                EntityPlayerLocal player = __instance.xui?.playerUI?.entityPlayer;
                if (player != null)
                {
                    float total = WeightCore.CalculatePlayerTotalWeight(player);
                    float max = WeightCore.GetPlayerMaxCarryWeight(player);
                    string formattedWeight = WeightCore.FormatWeightString(total, max);
                    
                    var label = __instance.GetChildById("lblWeightDisplay")?.ViewComponent as XUiV_Label;
                    if (label != null && label.Text != formattedWeight) label.Text = formattedWeight;
                }
            }
            catch { }
        }
    }

    [HarmonyPatch(typeof(XUiC_BackpackWindow), "GetBindingValueInternal")]
    public class XUiC_BackpackWindow_WeightBinding_Patch
    {
        /// <summary>
        /// Serves weightdisplay and playerweight from the same calculation as the label update;
        /// without a player, the original getter answers.
        /// </summary>
        public static bool Prefix(XUiC_BackpackWindow __instance, ref string value, string bindingName, ref bool __result)
        {
            if (bindingName == "weightdisplay" || bindingName == "playerweight")
            {
                EntityPlayerLocal player = __instance.xui?.playerUI?.entityPlayer;
                if (player != null)
                {
                    float total = WeightCore.CalculatePlayerTotalWeight(player);
                    float max = WeightCore.GetPlayerMaxCarryWeight(player);
                    value = WeightCore.FormatWeightString(total, max);
                    __result = true;
                    return false;
                }
            }
            return true;
        }
    }

    // -----------------------------------------------------------------
    // ПАТЧИ ТУЛТИПА ВЕСА В ХАЙЛАЙТАХ (Предметы, Книги, Бронежилеты)
    // -----------------------------------------------------------------
    [HarmonyPatch(typeof(XUiC_ItemInfoWindow), "GetBindingValueInternal")]
    public class XUiC_ItemInfoWindow_WeightTooltip_Patch
    {
        /// <summary>
        /// Appends weight only to a description the original getter already produced. An empty
        /// description or a false __result leaves the value untouched.
        /// </summary>
        public static void Postfix(XUiC_ItemInfoWindow __instance, ref string value, string bindingName, ref bool __result)
        {
            if (bindingName == "itemdescription" && __result && !string.IsNullOrEmpty(value))
            {
                ItemStack stack = __instance.itemStack;
                if (stack != null && !stack.IsEmpty() && stack.itemValue != null)
                {
                    float itemW = WeightCore.GetItemBaseWeight(stack.itemValue);
                    float backpackWeight = WeightCore.GetBackpackContentsWeight(stack.itemValue, 0);
                    // Unit weight includes whatever stored contents GetBackpackContentsWeight
                    // reports: a base of 2, contents of 5 and a stack of 3 give a unit of 7.00 and
                    // a total of 21.0.
                    float unitWeight = itemW + backpackWeight;

                    // Items with no weight get no weight line at all.
                    if (unitWeight > 0f)
                    {
                        float totalItemWeight = unitWeight * stack.count;
                        string weightLabel = Localization.Get("xuiWeight");
                        if (string.IsNullOrEmpty(weightLabel) || weightLabel == "xuiWeight") weightLabel = "Weight";
                        string stackLabel = Localization.Get("xuiStack");
                        if (string.IsNullOrEmpty(stackLabel) || stackLabel == "xuiStack") stackLabel = "Stack";
                        string weightUnit = Localization.Get("xuiWeightKg");
                        if (string.IsNullOrEmpty(weightUnit) || weightUnit == "xuiWeightKg") weightUnit = "kg";

                        // The stored-items label has no localization key and switches to Russian
                        // only when the active language name contains "russian" in any case.
                        bool isRussian = Localization.ActiveLanguage != null && Localization.ActiveLanguage.IndexOf("russian", StringComparison.OrdinalIgnoreCase) >= 0;
                        if (backpackWeight > 0f)
                        {
                            string storedItemsLabel = isRussian ? "Внутри" : "Stored items";

                            // Labels use the [AAAAAA] tag and numbers the [FFFFFF] tag, each
                            // closed by [-]. A single item leaves out the stack part.
                            value += (stack.count > 1)
                                ? $"\n\n[AAAAAA]{weightLabel}:[-] [FFFFFF]{unitWeight:F2} {weightUnit}[-] [AAAAAA]({storedItemsLabel}: +{backpackWeight:F1} {weightUnit}) ({stackLabel} x{stack.count}: [FFFFFF]{totalItemWeight:F1} {weightUnit}[-])"
                                : $"\n\n[AAAAAA]{weightLabel}:[-] [FFFFFF]{unitWeight:F2} {weightUnit}[-] [AAAAAA]({storedItemsLabel}: +{backpackWeight:F1} {weightUnit})";
                        }
                        else
                        {
                            // Without stored contents, unitWeight equals itemW, so the base weight
                            // is shown per unit and the stack total is itemW × count.
                            value += (stack.count > 1) 
                                ? $"\n\n[AAAAAA]{weightLabel}:[-] [FFFFFF]{itemW:F2} {weightUnit}[-] [AAAAAA]({stackLabel} x{stack.count}: [FFFFFF]{totalItemWeight:F1} {weightUnit}[-])" 
                                : $"\n\n[AAAAAA]{weightLabel}:[-] [FFFFFF]{itemW:F2} {weightUnit}[-]";
                        }
                    }
                }
            }
        }
    }
}
