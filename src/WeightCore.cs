/*
 * Computes kilogram weights for items, player inventories and vehicle cargo, and the carry limits
 * they are compared against. GetItemBaseWeight resolves one unit's weight from an exact-name
 * table, then keyword rules, then block or item data, and caches the result per item type.
 * Backpack items add the weight of their stored contents, which are fetched through a reflected
 * external method and summed recursively. Player and vehicle totals sum bag stacks plus equipped
 * items or installed mods, while separate methods build the matching limits from perks, backpacks,
 * pocket mods, carry bonuses, buffs and vehicle mods. Vehicle excess feeds GetVehicleMultipliers,
 * and the two format methods turn a current/maximum pair into a coloured label. All state is
 * static, and nothing here clears the weight cache or the one-time reflection lookup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace WeightSystem
{
    /// <summary>
    /// KG Weight System Core Framework
    /// - Item, player and vehicle cargo weights in kilograms.
    /// - Backpack 7 (ilubluchernihBackpack7) = 80 kg.
    /// </summary>
    public static class WeightCore
    {
        public static bool VerboseLogging = false;

        /// <summary>
        /// Starting carry limit in kg before any perk, backpack, mod, artifact or buff bonus;
        /// GetPlayerMaxCarryWeight also returns it unchanged for a null player.
        /// </summary>
        public const float BASE_PLAYER_MAX_WEIGHT = 60f;

        /// <summary>
        /// Scaling factors for an overloaded vehicle, built only by GetVehicleMultipliers. A value
        /// of 1.0 means no effect; speed, torque and gyro lift fall below 1 as excess grows, while
        /// fuel use and bicycle stamina cost rise above 1.
        /// </summary>
        public struct VehicleOverloadMultipliers
        {
            /// <summary>
            /// Kilograms over the vehicle limit, copied unchanged from the excess argument.
            /// </summary>
            public float ExcessWeight;
            public float SpeedMultiplier;
            public float TorqueMultiplier;
            public float FuelMultiplier;
            public float GyroLiftMultiplier;
            public float BicycleStaminaMultiplier;
            /// <summary>
            /// Set only in the top band, at 200 kg or more over the limit.
            /// </summary>
            public bool IsCritical;
        }

        /// <summary>
        /// Exact-name base capacities in kg, matched case-insensitively; names not listed fall
        /// through to the keyword guesses in GetVehicleMaxCarryWeight.
        /// </summary>
        private static readonly Dictionary<string, float> _vehicleBaseCapacities = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase)
        {
            { "vehicleBicycle", 40.0f },
            { "vehicleMinibike", 120.0f },
            { "vehicleMotorcycle", 220.0f },
            { "vehicleTruck4x4", 700.0f },
            { "vehicleGyrocopter", 130.0f },
            { "vehicleJokeblimp", 500.0f }
        };

        /// <summary>
        /// Capacity change per installed vehicle mod, matched by exact name, case-insensitively.
        /// Negative entries shrink the limit, and each filled mod slot applies its entry once, so
        /// duplicate mods stack.
        /// </summary>
        private static readonly Dictionary<string, float> _vehicleModWeightBonuses = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase)
        {
            { "modVehicleStorage", 40.0f },
            { "modVehicleStorageExtenderSmall", 40.0f },
            { "modVehicleStorageExtenderMedium", 75.0f },
            { "modVehicleStorageExtenderLarge", 150.0f },
            { "modVehicleSuperCharger", -10.0f },
            { "modVehicleArmor", -25.0f },
            { "modVehiclePlow", -20.0f }
        };

        /// <summary>
        /// Builds a vehicle's cargo limit in two steps: a base capacity from its name, then a
        /// running sum over installed mods, with a floor of 20 kg. Example: a vehicleTruck4x4 with
        /// modVehicleStorage and modVehicleArmor gives 700 + 40 − 25 = 715 kg.
        /// </summary>
        public static float GetVehicleMaxCarryWeight(EntityVehicle ev)
        {
            // With no vehicle, the method returns the same 150 kg default that an unrecognised
            // name gets, so callers always receive a positive limit.
            if (ev == null) return 150f;

            // 1. Determine Vehicle Base Capacity
            string vehicleName = ev.GetVehicle()?.GetName() ?? ev.EntityClass?.entityClassName ?? "";
            // The name is taken from the vehicle data first, then from the entity class name. 150
            // kg is kept when that name is empty or when neither the table nor any keyword below
            // recognises it.
            float baseCapacity = 150f;

            if (!string.IsNullOrEmpty(vehicleName))
            {
                // The exact table is consulted first; the keyword branches run only on a miss.
                if (_vehicleBaseCapacities.TryGetValue(vehicleName, out float baseVal))
                {
                    baseCapacity = baseVal;
                }
                else
                {
                    // Fallback based on keywords
                    if (vehicleName.IndexOf("Bicycle", StringComparison.OrdinalIgnoreCase) >= 0 || (vehicleName.IndexOf("Bike", StringComparison.OrdinalIgnoreCase) >= 0 && vehicleName.IndexOf("Mini", StringComparison.OrdinalIgnoreCase) < 0 && vehicleName.IndexOf("Motor", StringComparison.OrdinalIgnoreCase) < 0))
                    {
                        // A name containing Bicycle, or containing Bike but neither Mini nor
                        // Motor, counts as a bicycle. The exclusions keep Minibike and Motorbike
                        // names out of this branch so the later checks can match them. The first
                        // keyword branch that matches wins.
                        baseCapacity = 40.0f;
                    }
                    else if (vehicleName.IndexOf("Minibike", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        baseCapacity = 120.0f;
                    }
                    else if (vehicleName.IndexOf("Motorcycle", StringComparison.OrdinalIgnoreCase) >= 0 || vehicleName.IndexOf("Motorbike", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        baseCapacity = 220.0f;
                    }
                    else if (vehicleName.IndexOf("Truck", StringComparison.OrdinalIgnoreCase) >= 0 || vehicleName.IndexOf("4x4", StringComparison.OrdinalIgnoreCase) >= 0 || vehicleName.IndexOf("Jeep", StringComparison.OrdinalIgnoreCase) >= 0 || vehicleName.IndexOf("Car", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // Any name containing Truck, 4x4, Jeep or Car as a substring, in any case,
                        // gets the truck capacity.
                        baseCapacity = 700.0f;
                    }
                    else if (vehicleName.IndexOf("Gyro", StringComparison.OrdinalIgnoreCase) >= 0 || vehicleName.IndexOf("Copter", StringComparison.OrdinalIgnoreCase) >= 0 || vehicleName.IndexOf("Heli", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        baseCapacity = 130.0f;
                    }
                }
            }

            // 2. Apply Weight Bonuses/Penalties from Installed Mods
            Vehicle vehicleData = ev.GetVehicle();
            // Mods are read from the vehicle's item value. Each filled slot is handled on its own,
            // in slot order.
            if (vehicleData != null && vehicleData.itemValue != null && vehicleData.itemValue.Modifications != null)
            {
                for (int i = 0; i < vehicleData.itemValue.Modifications.Length; i++)
                {
                    var mod = vehicleData.itemValue.Modifications[i];
                    if (mod != null && !mod.IsEmpty() && mod.ItemClass != null)
                    {
                        // The mod name drives both the table lookup and the Storage fallback.
                        string modName = mod.ItemClass.GetItemName();
                        
                        if (_vehicleModWeightBonuses.TryGetValue(modName, out float modBonus))
                        {
                            baseCapacity += modBonus;
                        }
                        else if (modName.IndexOf("Storage", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            // Catch-all for storage mods (e.g. modTruck4x4StorageExtender, etc.)
                            // An unlisted Storage mod adds an amount tied to the capacity reached
                            // so far: 150 kg at 500 kg or more, 60 kg from 200 kg, else 40 kg.
                            // Because the running total is used, earlier mods affect later ones. A
                            // minibike at 120 kg with such mods gets +40 to 160, +40 to 200, and
                            // only a third mod would add 60.
                            baseCapacity += baseCapacity >= 500f ? 150f : (baseCapacity >= 200f ? 60f : 40f);
                        }
                    }
                }
            }

            // The 20 kg floor stops penalty mods from driving the limit to zero or below. For
            // example, a bicycle at 40 kg with modVehicleArmor (−25) would be 15 kg and is raised
            // to 20.
            return Mathf.Max(20.0f, baseCapacity);
        }

        /// <summary>
        /// Gathers cargo weight, limit and the amount over the limit in one call. excessWeight is
        /// zero whenever cargo is at or under the limit, which GetVehicleMultipliers treats as no
        /// penalty.
        /// </summary>
        public static void GetVehicleOverloadData(EntityVehicle ev, out float curWeight, out float maxWeight, out float excessWeight)
        {
            curWeight = CalculateVehicleCargoWeight(ev);
            maxWeight = GetVehicleMaxCarryWeight(ev);
            excessWeight = Mathf.Max(0f, curWeight - maxWeight);
        }

        /// <summary>
        /// Maps kilograms over the limit to penalty factors in four bands: below 50, 50 to 100 and
        /// 100 to 200 kg are each interpolated linearly between that band's own start and end
        /// values, and a fixed critical band starts at 200 kg. Example: 25 kg over gives t = 0.5,
        /// so speed 0.95, torque 0.975, fuel 1.075, gyro lift 0.925 and bicycle stamina 1.125.
        /// </summary>
        public static VehicleOverloadMultipliers GetVehicleMultipliers(EntityVehicle ev, float excess)
        {
            var m = new VehicleOverloadMultipliers
            {
                ExcessWeight = excess,
                SpeedMultiplier = 1.0f,
                TorqueMultiplier = 1.0f,
                FuelMultiplier = 1.0f,
                GyroLiftMultiplier = 1.0f,
                BicycleStaminaMultiplier = 1.0f,
                IsCritical = false
            };

            // Zero or negative excess returns every factor at 1.0, with IsCritical false.
            if (excess <= 0f) return m;

            if (excess < 50f)
            {
                float t = excess / 50f;
                m.SpeedMultiplier = Mathf.Lerp(1.0f, 0.9f, t);
                m.TorqueMultiplier = Mathf.Lerp(1.0f, 0.95f, t);
                m.FuelMultiplier = Mathf.Lerp(1.0f, 1.15f, t);
                m.GyroLiftMultiplier = Mathf.Lerp(1.0f, 0.85f, t);
                m.BicycleStaminaMultiplier = Mathf.Lerp(1.0f, 1.25f, t);
            }
            else if (excess < 100f)
            {
                // t runs from 0 at 50 kg over to 1 at 100 kg over. Each factor starts from this
                // band's own first value, so fuel, for example, starts at 1.4 here.
                float t = (excess - 50f) / 50f;
                m.SpeedMultiplier = Mathf.Lerp(0.9f, 0.75f, t);
                m.TorqueMultiplier = Mathf.Lerp(0.95f, 0.8f, t);
                m.FuelMultiplier = Mathf.Lerp(1.4f, 1.6f, t);
                m.GyroLiftMultiplier = Mathf.Lerp(0.85f, 0.6f, t);
                m.BicycleStaminaMultiplier = Mathf.Lerp(1.4f, 1.8f, t);
            }
            else if (excess < 200f)
            {
                // t runs from 0 to 1 across 100 to 200 kg over. Example: 150 kg over gives t =
                // 0.5, so speed 0.65, torque 0.65, fuel 2.25, gyro lift 0.35 and bicycle stamina
                // 2.25.
                float t = (excess - 100f) / 100f;
                m.SpeedMultiplier = Mathf.Lerp(0.75f, 0.55f, t);
                m.TorqueMultiplier = Mathf.Lerp(0.8f, 0.5f, t);
                m.FuelMultiplier = Mathf.Lerp(2.0f, 2.5f, t);
                m.GyroLiftMultiplier = Mathf.Lerp(0.5f, 0.2f, t);
                m.BicycleStaminaMultiplier = Mathf.Lerp(2.0f, 2.5f, t);
            }
            else
            {
                // From 200 kg over, the factors are fixed and no longer change with more weight;
                // IsCritical flags this band for callers.
                m.SpeedMultiplier = 0.30f;
                m.TorqueMultiplier = 0.30f;
                m.FuelMultiplier = 3.0f;
                m.GyroLiftMultiplier = 0.05f;
                m.BicycleStaminaMultiplier = 3.0f;
                m.IsCritical = true;
            }

            return m;
        }

        /// <summary>
        /// Builds the vehicle weight label: a bracketed hex colour tag, both numbers to one
        /// decimal, the unit, and a closing [-] tag. 200 kg or more over is deep red, any amount
        /// over is orange-red, at least 85% of the limit is yellow, and anything lower is green.
        /// Example with max 100: 90 gives yellow "90.0 / 100.0 kg", and 120 gives orange-red with "
        /// (+20.0)" appended.
        /// </summary>
        public static string FormatVehicleWeightString(float cur, float max)
        {
            string color;
            if (cur >= max + 200f) color = "[FF1111]";
            else if (cur > max) color = "[FF5533]";
            else if (cur >= max * 0.85f) color = "[FFFF00]";
            else color = "[00FF00]";

            // The unit text comes from localization; an empty result or the key echoed back both
            // fall back to "kg".
            string unit = Localization.Get("xuiWeightKg", false);
            if (string.IsNullOrEmpty(unit) || unit == "xuiWeightKg") unit = "kg";

            // The overload suffix shows cur − max, which is always positive in the else branch.
            if (cur <= max)
            {
                return string.Format("{0}{1:F1} / {2:F1} {3}[-]", color, cur, max, unit);
            }
            else
            {
                return string.Format("{0}{1:F1} / {2:F1} {3} (+{4:F1})[-]", color, cur, max, unit, (cur - max));
            }
        }

        /// <summary>
        /// Per-type cache of base weights, filled by GetItemBaseWeight. Entries are never removed
        /// here, so later changes to the tables or item data do not reach a type that is already
        /// cached.
        /// </summary>
        private static readonly Dictionary<int, float> _itemWeightCache = new Dictionary<int, float>();
        /// <summary>
        /// Reflected handle to an external LoadBackpackContents method; it stays null until the
        /// lookup runs and afterwards if none was found.
        /// </summary>
        private static MethodInfo _loadBackpackContentsMethod = null;
        /// <summary>
        /// Set before the search runs, so a failed or empty search is never repeated, and backpack
        /// contents then always weigh 0.
        /// </summary>
        private static bool _methodSearched = false;

        /// <summary>
        /// Fixed per-unit weights in kg by exact item name, case-insensitive. This table is checked
        /// before every keyword rule, so an entry here overrides its category default;
        /// ammoShotgunShell, for example, is 0.045 kg rather than the 0.025 kg ammo default.
        /// </summary>
        private static readonly Dictionary<string, float> _customWeights = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase)
        {
            // KG Mapping for Vanilla Resources
            { "resourceWood", 0.1f },
            { "resourceRockSmall", 0.25f },
            { "resourceStone", 0.25f },
            { "resourceIronFragment", 0.4f },
            { "resourceForgedIron", 1.0f },
            { "resourceForgedSteel", 1.5f },
            { "resourceLead", 0.6f },
            { "resourceClayLump", 0.2f },
            { "resourceCoal", 0.2f },
            { "resourcePotassiumNitratePowder", 0.1f },
            { "resourceScrapBrass", 0.3f },
            { "resourceScrapIron", 0.35f },
            { "resourceScrapLead", 0.5f },
            { "resourceConcreteMix", 0.4f },
            { "resourceCobblestones", 0.3f },
            { "resourceCement", 0.25f },
            { "resourceSand", 0.2f },
            { "resourceCrushedSand", 0.2f },
            { "resourceCloth", 0.05f },
            { "resourceLeather", 0.1f },
            { "resourceDuctTape", 0.05f },
            { "resourceGlue", 0.1f },
            { "resourceMechanicalParts", 0.3f },
            { "resourceElectricParts", 0.2f },
            { "resourceElectronicParts", 0.2f },
            { "resourceAcid", 0.5f },
            { "resourceMilitaryFiber", 0.05f },
            { "resourceFeather", 0.001f },
            { "resourceGunPowder", 0.02f },
            { "resourceBulletCasing", 0.01f },
            { "resourceBulletTip", 0.02f },
            { "resourceBuckshot", 0.03f },
            { "resourceNail", 0.005f },
            { "casinoCoin", 0.005f },
            { "oldCash", 0.001f },
            { "resourcePaper", 0.002f },
            { "oil", 0.25f },

            // Specific Components & Vehicles
            { "smallEngine", 10.0f },
            { "carBattery", 12.0f },
            { "vehicleWheels", 8.0f },
            { "generatorbank", 15.0f },
            { "solarbank", 10.0f },
            { "batterybank", 12.0f },
            { "workbench", 25.0f },
            { "forge", 30.0f },
            { "cementMixer", 25.0f },
            { "chemistryStation", 15.0f },
            { "campfire", 4.0f },

            // KG Mapping for Vanilla Ammo
            { "ammo9mmBulletBall", 0.015f },
            { "ammo9mmBulletHP", 0.015f },
            { "ammo9mmBulletAP", 0.015f },
            { "ammo44MagnumBulletBall", 0.03f },
            { "ammo44MagnumBulletHP", 0.03f },
            { "ammo44MagnumBulletAP", 0.03f },
            { "ammo762mmBulletBall", 0.025f },
            { "ammo762mmBulletHP", 0.025f },
            { "ammo762mmBulletAP", 0.025f },
            { "ammoShotgunShell", 0.045f },
            { "ammoShotgunSlug", 0.05f },
            { "ammoShotgunBreachingSlug", 0.05f },
            { "ammoRocketHE", 1.5f },
            { "ammoRocketFrag", 1.5f },
            { "ammoRocketAP", 1.5f },
            { "ammoArrowStone", 0.035f },
            { "ammoArrowIron", 0.045f },
            { "ammoArrowSteelAP", 0.05f },
            { "ammoArrowExploding", 0.15f },
            { "ammoCrossbowBoltStone", 0.04f },
            { "ammoCrossbowBoltIron", 0.05f },
            { "ammoCrossbowBoltSteelAP", 0.055f },
            { "ammoCrossbowBoltExploding", 0.16f },

            // Drinks
            { "drinkJarWater", 0.5f },
            { "drinkJarBoiledWater", 0.5f },
            { "drinkJarPureMineralWater", 0.5f },
            { "drinkJarGoldenRodTea", 0.5f },
            { "drinkJarRedTea", 0.5f },
            { "drinkJarCoffee", 0.5f },
            { "drinkJarBeer", 0.5f },
            { "drinkJarGrandpasMoonshine", 0.5f },
            { "drinkJarGrandpasAwesomeSauce", 0.5f },
            { "drinkJarGrandpasLearningElixir", 0.5f },
            { "drinkCanMegaCrush", 0.35f },

            // Food
            { "foodCanChili", 0.4f },
            { "foodCanBeef", 0.4f },
            { "foodCanChicken", 0.4f },
            { "foodCanLamb", 0.4f },
            { "foodCanPork", 0.4f },
            { "foodCanSoup", 0.4f },
            { "foodCanPasta", 0.4f },
            { "foodCanStew", 0.4f },
            { "foodMeatStew", 0.6f },
            { "foodVegetableStew", 0.5f },
            { "foodHoboStew", 0.6f },
            { "foodGumboStew", 0.6f },
            { "foodSteakAndPotatoes", 0.5f },
            { "foodBaconAndEggs", 0.35f },
            { "foodShamChowder", 0.5f },

            // Medical
            { "medicalFirstAidKit", 0.5f },
            { "medicalFirstAidBandage", 0.1f },
            { "medicalBandage", 0.05f },
            { "medicalSplint", 0.2f },
            { "medicalCast", 0.4f },
            { "drugAntibiotics", 0.05f },
            { "drugPainkillers", 0.05f },
            { "drugVitamins", 0.05f },
            { "drugSteroids", 0.05f },
            { "drugRecog", 0.05f },
            { "drugFortbites", 0.05f },

            // Weapons
            { "gunHandgunT1Pistol", 1.2f },
            { "gunHandgunT2Magnum44", 1.8f },
            { "gunHandgunT3DesertVulture", 2.0f },
            { "gunHandgunT3SMG5", 2.8f },
            { "gunShotgunT1DoubleBarrel", 3.2f },
            { "gunShotgunT2PumpShotgun", 3.8f },
            { "gunShotgunT3AutoShotgun", 4.5f },
            { "gunRifleT1HuntingRifle", 3.5f },
            { "gunRifleT2LeverActionRifle", 3.8f },
            { "gunRifleT3SniperRifle", 4.8f },
            { "gunMGT1AK47", 3.6f },
            { "gunMGT2TactAR", 3.4f },
            { "gunMGT3M60", 8.5f },
            { "gunExplosivesT3RocketLauncher", 6.5f },
            { "gunBowT1WoodenBow", 1.2f },
            { "gunBowT3CompoundBow", 1.8f },
            { "gunCrossbowT1IronCrossbow", 2.5f },
            { "gunCrossbowT3CompoundCrossbow", 3.2f },

            // Melee Tools
            { "meleeToolStoneAxe", 1.5f },
            { "meleeToolFireaxeIron", 2.5f },
            { "meleeToolFireaxeSteel", 3.0f },
            { "meleeToolPickaxeIron", 2.8f },
            { "meleeToolPickaxeSteel", 3.5f },
            { "meleeToolShovelIron", 2.2f },
            { "meleeToolShovelSteel", 2.8f },
            { "meleeToolSledgehammerIron", 4.5f },
            { "meleeToolSledgehammerSteel", 5.5f },
            { "meleeToolChainsaw", 7.5f },
            { "meleeToolAuger", 8.5f },
            { "meleeToolWrench", 1.2f },
            { "meleeToolRatchet", 1.5f },
            { "meleeToolImpactDriver", 2.0f }
        };

        /// <summary>
        /// Returns the weight of one unit of an item, without any backpack contents. It checks in
        /// priority order: the exact-name table, the paper-like keyword group, category keyword
        /// rules, block weight, the item's Weight value, and finally 0.2 kg. Every path except the
        /// empty-item guard stores its result in the cache, keyed by item type.
        /// </summary>
        public static float GetItemBaseWeight(ItemValue iv)
        {
            // Empty or class-less values weigh 0 and are not cached.
            if (iv == null || iv.IsEmpty() || iv.ItemClass == null) return 0f;

            int itemType = iv.type;
            // A cache hit skips all name work. The key is the numeric type, so all values of one
            // type share one weight.
            if (_itemWeightCache.TryGetValue(itemType, out float cachedWeight))
            {
                return cachedWeight;
            }

            string name = iv.ItemClass.GetItemName();

            // 1. Custom Weight override
            if (_customWeights.TryGetValue(name, out float customWeight))
            {
                // Table hits are cached just like computed weights.
                _itemWeightCache[itemType] = customWeight;
                return customWeight;
            }

            // 2. Legend / Schematic / Master / Book / SkillMag -> 0.05 kg per item
            if (name.IndexOf("Schematic", StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("Blueprint", StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("SkillMagazine", StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("SkillMag", StringComparison.OrdinalIgnoreCase) >= 0 ||
                (name.IndexOf("Magazine", StringComparison.OrdinalIgnoreCase) >= 0 && !name.StartsWith("mod", StringComparison.OrdinalIgnoreCase)) ||
                name.StartsWith("book", StringComparison.OrdinalIgnoreCase) ||
                name.EndsWith("Book", StringComparison.OrdinalIgnoreCase) ||
                name.IndexOf("PerkBook", StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("Journal", StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.StartsWith("quest", StringComparison.OrdinalIgnoreCase) ||
                name.StartsWith("challenge", StringComparison.OrdinalIgnoreCase) ||
                name.IndexOf("Recipe", StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("Note", StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.Equals("schematicMaster", StringComparison.OrdinalIgnoreCase) ||
                name.Equals("masterSkillMagazine", StringComparison.OrdinalIgnoreCase))
            {
                // Any name carrying one of these markers weighs 0.05 kg. Magazine counts here only
                // when the name does not start with mod, so weapon magazine mods reach the mod
                // rules below. Note and Recipe match anywhere in the name.
                _itemWeightCache[itemType] = 0.05f;
                return 0.05f;
            }

            ItemClass ic = iv.ItemClass;
            // 0.2 kg is the result for any name that none of the branches below changes, such as a
            // non-block item with no positive Weight.
            float weight = 0.2f;

            // 3. Category baseline mapping
            if (name.StartsWith("ammo", StringComparison.OrdinalIgnoreCase))
            {
                weight = 0.025f; // Default 0.025 kg per bullet/ammo box
            }
            else if (name.StartsWith("food", StringComparison.OrdinalIgnoreCase))
            {
                weight = 0.4f; // Food includes cans, jars, pans, mres
            }
            else if (name.StartsWith("drink", StringComparison.OrdinalIgnoreCase))
            {
                weight = 0.5f; // Liquids include water, tea, coffee, mega crush
            }
            else if (name.StartsWith("medical", StringComparison.OrdinalIgnoreCase) || name.StartsWith("drug", StringComparison.OrdinalIgnoreCase))
            {
                weight = 0.08f;
            }
            else if (name.StartsWith("resource", StringComparison.OrdinalIgnoreCase))
            {
                weight = 0.2f;
            }
            else if (name.StartsWith("mod", StringComparison.OrdinalIgnoreCase))
            {
                // Non-vehicle mods are tested in order and the first keyword wins, so specific
                // names come before broad ones. modGunDrumMagazineExtender, for example, matches
                // DrumMagazine for 1.2 kg before the generic Magazine rule at 0.35 kg. Unmatched
                // mods weigh 0.15 kg.
                if (name.IndexOf("Vehicle", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Vehicle mods are weighed by kind, tested in this order: Plow 25,
                    // SuperCharger 15, Storage 10, Armor 40, any other 5 kg. These weights count
                    // as cargo once installed, through CalculateVehicleCargoWeight.
                    if (name.IndexOf("Plow", StringComparison.OrdinalIgnoreCase) >= 0) weight = 25f;
                    else if (name.IndexOf("SuperCharger", StringComparison.OrdinalIgnoreCase) >= 0) weight = 15f;
                    else if (name.IndexOf("Storage", StringComparison.OrdinalIgnoreCase) >= 0) weight = 10f;
                    else if (name.IndexOf("Armor", StringComparison.OrdinalIgnoreCase) >= 0) weight = 40f;
                    else weight = 5f;
                }
                else if (name.IndexOf("MeleeWeighted", StringComparison.OrdinalIgnoreCase) >= 0) weight = 2.5f;
                else if (name.IndexOf("Plating", StringComparison.OrdinalIgnoreCase) >= 0) weight = 1.5f;
                else if (name.IndexOf("DrumMagazine", StringComparison.OrdinalIgnoreCase) >= 0) weight = 1.2f;
                else if (name.IndexOf("Bipod", StringComparison.OrdinalIgnoreCase) >= 0) weight = 0.8f;
                else if (name.IndexOf("ScopeLarge", StringComparison.OrdinalIgnoreCase) >= 0) weight = 0.7f;
                else if (name.IndexOf("BarrelExtender", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("SoundSuppressor", StringComparison.OrdinalIgnoreCase) >= 0) weight = 0.5f;
                else if (name.IndexOf("Magazine", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Scope", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Muzzle", StringComparison.OrdinalIgnoreCase) >= 0) weight = 0.35f;
                else if (name.IndexOf("Dye", StringComparison.OrdinalIgnoreCase) >= 0) weight = 0.05f;
                else if (name.IndexOf("Artifact", StringComparison.OrdinalIgnoreCase) >= 0 || name.StartsWith("ph_", StringComparison.OrdinalIgnoreCase)) weight = 0.4f;
                else weight = 0.15f;
            }
            else if (name.IndexOf("Artifact", StringComparison.OrdinalIgnoreCase) >= 0 || 
                     name.StartsWith("ph_", StringComparison.OrdinalIgnoreCase) || 
                     name.IndexOf("stalker", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // Artifact-like names reach this branch only when no earlier prefix such as mod,
                // ammo or food matched. Names that also contain container weigh 1.5 kg instead of
                // 0.4.
                if (name.IndexOf("container", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    weight = 1.5f; // Base container backpack belts
                }
                else
                {
                    weight = 0.4f; // STALKER artifacts = 0.4 kg per item
                }
            }
            else if (name.StartsWith("gun", StringComparison.OrdinalIgnoreCase))
            {
                // Guns missing from the exact-name table get a flat 3.5 kg, and melee items below
                // get 2.0 kg.
                weight = 3.5f;
            }
            else if (name.StartsWith("melee", StringComparison.OrdinalIgnoreCase))
            {
                weight = 2.0f;
            }
            else if (name.StartsWith("armor", StringComparison.OrdinalIgnoreCase))
            {
                // Armor is grouped by material keyword: Steel, Iron or Raider is 5.0 kg, Leather
                // or Military is 2.8 kg, and anything else is 1.5 kg.
                if (name.IndexOf("Steel", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Iron", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Raider", StringComparison.OrdinalIgnoreCase) >= 0)
                    weight = 5.0f;
                else if (name.IndexOf("Leather", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Military", StringComparison.OrdinalIgnoreCase) >= 0)
                    weight = 2.8f;
                else
                    weight = 1.5f;
            }
            else if (name.StartsWith("ilubluchernihBackpack", StringComparison.OrdinalIgnoreCase) || name.StartsWith("pgzBackpack", StringComparison.OrdinalIgnoreCase))
            {
                // This is the bag itself only; what it holds is added separately by
                // GetBackpackContentsWeight.
                weight = 1.5f;
            }
            else if (name.StartsWith("vehicle", StringComparison.OrdinalIgnoreCase))
            {
                weight = 8.0f;
            }
            else if (ic.IsBlock())
            {
                // Other blocks: derived from vanilla block weight
                int bWeight = ic.GetWeight();
                // Blocks scale the integer block weight by 0.05, so a block weight of 20 becomes
                // 1.0 kg. A zero or negative block weight uses 0.5 kg.
                if (bWeight > 0)
                {
                    weight = bWeight * 0.05f;
                }
                else
                {
                    weight = 0.5f;
                }
            }
            else if (ic.Weight != null && ic.Weight.Value > 0)
            {
                // Other items scale a positive Weight value by 0.1, so 10 becomes 1.0 kg.
                weight = ic.Weight.Value * 0.1f;
            }

            _itemWeightCache[itemType] = weight;
            return weight;
        }

        // Recursively compute weight of items inside a backpack bag stack
        public static float GetBackpackContentsWeight(ItemValue iv, int depth = 0)
        {
            // Only items whose name starts with one of the two backpack prefixes have contents.
            // Anything else, and any call beyond depth 5, returns 0, which limits recursion
            // through bags stored inside bags to six levels.
            if (iv == null || iv.IsEmpty() || iv.ItemClass == null || depth > 5) return 0f;

            string name = iv.ItemClass.GetItemName();
            if (!name.StartsWith("ilubluchernihBackpack", StringComparison.OrdinalIgnoreCase) &&
                !name.StartsWith("pgzBackpack", StringComparison.OrdinalIgnoreCase))
            {
                return 0f;
            }

            if (!_methodSearched)
            {
                // The flag is set before searching, so the scan across loaded assemblies runs
                // once, even if it throws.
                _methodSearched = true;
                try
                {
                    foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        // The search ends at the first assembly that defines either core type with
                        // a public static LoadBackpackContents.
                        Type coreType = asm.GetType("Ilubluchernih.Core") ?? asm.GetType("PGzBackpacks.Core");
                        if (coreType != null)
                        {
                            _loadBackpackContentsMethod = coreType.GetMethod("LoadBackpackContents", BindingFlags.Public | BindingFlags.Static);
                            if (_loadBackpackContentsMethod != null) break;
                        }
                    }
                }
                catch 
                {
                }
            }

            // Without the external method, backpack contents always weigh nothing.
            if (_loadBackpackContentsMethod == null) return 0f;

            try
            {
                // The call passes the item and the string WeightCheck. A result that is not an
                // ItemStack array becomes null and counts as empty.
                ItemStack[] stacks = _loadBackpackContentsMethod.Invoke(null, new object[] { iv, "WeightCheck" }) as ItemStack[];
                if (stacks == null || stacks.Length == 0) return 0f;

                float contentsWeight = 0f;
                for (int i = 0; i < stacks.Length; i++)
                {
                    ItemStack s = stacks[i];
                    if (s != null && !s.IsEmpty() && s.itemValue != null)
                    {
                        // Each stack contributes (unit base weight + its own nested contents) ×
                        // count. Example: a bag holding 10 resourceIronFragment and one
                        // pgzBackpack1 that carries 4 kg gives 10 × 0.4 + (1.5 + 4) = 9.5 kg.
                        float itemW = GetItemBaseWeight(s.itemValue) + GetBackpackContentsWeight(s.itemValue, depth + 1);
                        contentsWeight += itemW * s.count;
                    }
                }
                return contentsWeight;
            }
            catch
            {
            }

            // Any exception from the reflected call or from the summing yields 0 rather than a
            // partial total.
            return 0f;
        }

        /// <summary>
        /// Full weight of one item unit: its base weight plus, for backpacks, everything stored
        /// inside.
        /// </summary>
        public static float GetItemWeight(ItemValue iv)
        {
            if (iv == null || iv.IsEmpty() || iv.ItemClass == null) return 0f;
            return GetItemBaseWeight(iv) + GetBackpackContentsWeight(iv, 0);
        }

        /// <summary>
        /// Weight of a whole stack is unit weight × count; 300 resourceWood, for example, is 300 ×
        /// 0.1 = 30 kg.
        /// </summary>
        public static float GetItemStackWeight(ItemStack stack)
        {
            if (stack == null || stack.IsEmpty() || stack.itemValue == null) return 0f;
            return GetItemWeight(stack.itemValue) * stack.count;
        }

        /// <summary>
        /// Player load is the bag stacks at full weight, including the contents of backpacks
        /// carried in the bag, plus each equipped item.
        /// </summary>
        public static float CalculatePlayerTotalWeight(EntityPlayer player)
        {
            if (player == null) return 0f;
            float total = 0f;

            // Bag items
            if (player.bag != null)
            {
                ItemStack[] slots = player.bag.GetSlots();
                if (slots != null)
                {
                    for (int i = 0; i < slots.Length; i++)
                    {
                        ItemStack s = slots[i];
                        if (s != null && !s.IsEmpty())
                        {
                            total += GetItemStackWeight(s);
                        }
                    }
                }
            }

            // Equipped items
            if (player.equipment != null && player.equipment.m_slots != null)
            {
                for (int i = 0; i < player.equipment.m_slots.Length; i++)
                {
                    ItemValue iv = player.equipment.m_slots[i];
                    if (iv != null && !iv.IsEmpty())
                    {
                        // Equipped items use GetItemBaseWeight, so the contents of a backpack worn
                        // in an equipment slot are not added to this total.
                        total += GetItemBaseWeight(iv);
                    }
                }
            }

            return total;
        }

        /// <summary>
        /// The carry limit is built additively from 60 kg: the perkPackMule level, the first worn
        /// backpack, per-item carry bonuses and pocket mods, then buffs. Example: perk level 3
        /// (+12), ilubluchernihBackpack7 (+80) and one Double pocket mod (+2) give 154 kg. Nothing
        /// clamps the final sum.
        /// </summary>
        public static float GetPlayerMaxCarryWeight(EntityPlayer player)
        {
            if (player == null) return BASE_PLAYER_MAX_WEIGHT;
            float maxWeight = BASE_PLAYER_MAX_WEIGHT;

            // Perks
            if (player.Progression != null)
            {
                ProgressionValue pvPack = player.Progression.GetProgressionValue("perkPackMule");
                if (pvPack != null)
                {
                    // The level is clamped to 0..5, so the perk adds at most 5 × 4 = 20 kg.
                    int level = Mathf.Clamp(pvPack.Level, 0, 5);
                    maxWeight += level * 4.0f; // +20 kg max
                }
            }

            // Backpacks (worn in any equipment slot)
            if (player.equipment != null && player.equipment.m_slots != null)
            {
                for (int i = 0; i < player.equipment.m_slots.Length; i++)
                {
                    ItemValue iv = player.equipment.m_slots[i];
                    if (iv != null && !iv.IsEmpty() && iv.ItemClass != null)
                    {
                        // The named bonus is looked up by exact item name. The scan stops at the
                        // first positive bonus, so slot order decides which of several worn
                        // backpacks counts.
                        float bonus = GetBackpackWeightBonus(iv.ItemClass.GetItemName());
                        if (bonus > 0f)
                        {
                            maxWeight += bonus;
                            break; // Equip slot itself acts as only one backpack slot
                        }
                    }
                }
            }

            // Pocket mods and custom item attributes
            if (player.equipment != null && player.equipment.m_slots != null)
            {
                // This second pass covers every equipped item independently of the backpack pass,
                // so a backpack whose class also defines a carry bonus receives both.
                for (int i = 0; i < player.equipment.m_slots.Length; i++)
                {
                    ItemValue iv = player.equipment.m_slots[i];
                    if (iv != null && !iv.IsEmpty() && iv.ItemClass != null)
                    {
                        // 1. Custom item attributes (e.g. Backpacks with new mods/perks)
                        maxWeight += GetItemCustomCarryBonus(iv);

                        // 2. Item modifications (pocket mods)
                        if (iv.Modifications != null)
                        {
                            for (int m = 0; m < iv.Modifications.Length; m++)
                            {
                                var mod = iv.Modifications[m];
                                if (mod != null && !mod.IsEmpty() && mod.ItemClass != null)
                                {
                                    string modName = mod.ItemClass.GetItemName();
                                    // Any mod with Pocket in its name adds 4, 3 or 2 kg for the
                                    // first of Quad, Triple or Double found, or 1 kg otherwise;
                                    // such mods skip the custom bonus check. All other mods go
                                    // through GetItemCustomCarryBonus.
                                    if (modName.IndexOf("Pocket", StringComparison.OrdinalIgnoreCase) >= 0)
                                    {
                                        if (modName.IndexOf("Quad", StringComparison.OrdinalIgnoreCase) >= 0) maxWeight += 4.0f;
                                        else if (modName.IndexOf("Triple", StringComparison.OrdinalIgnoreCase) >= 0) maxWeight += 3.0f;
                                        else if (modName.IndexOf("Double", StringComparison.OrdinalIgnoreCase) >= 0) maxWeight += 2.0f;
                                        else maxWeight += 1.0f;
                                    }
                                    else
                                    {
                                        maxWeight += GetItemCustomCarryBonus(mod);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Status effects / Buffs
            if (player.Buffs != null)
            {
                // The steroid buff adds a flat 100 kg. The two custom variables are added as
                // stored, and both apply if both are set.
                if (player.Buffs.HasBuff("buffDrugSteroids"))
                {
                    maxWeight += 100.0f;
                }
                if (player.Buffs.HasCustomVar("$weightBonus"))
                {
                    maxWeight += player.Buffs.GetCustomVar("$weightBonus");
                }
                if (player.Buffs.HasCustomVar("$extraCarryWeight"))
                {
                    maxWeight += player.Buffs.GetCustomVar("$extraCarryWeight");
                }
            }

            return maxWeight;
        }

        /// <summary>
        /// Finds a carry bonus for one item in three stages and returns from the first that yields
        /// a value: a numeric item property, an artifact name tier, then the summed CarryCapacity
        /// passive effects. Only the property stage can return zero or a negative value.
        /// </summary>
        public static float GetItemCustomCarryBonus(ItemValue iv)
        {
            if (iv == null || iv.IsEmpty() || iv.ItemClass == null) return 0f;
            string name = iv.ItemClass.GetItemName();

            // 1. XML Properties support (weight capacity and carry bonus)
            if (iv.ItemClass.Properties != null)
            {
                // The keys are tried in order and the first one present is used. If its text does
                // not parse as a float, the other keys are not tried and the method falls through
                // to the artifact stage.
                if (iv.ItemClass.Properties.Values.TryGetValue("WeightCapacity", out string pVal) ||
                    iv.ItemClass.Properties.Values.TryGetValue("CarryWeightBonus", out pVal) ||
                    iv.ItemClass.Properties.Values.TryGetValue("MaxCarryWeightBonus", out pVal))
                {
                    if (StringParsers.TryParseFloat(pVal, out float val))
                    {
                        return val;
                    }
                }
            }

            // 2. STALKER Artifacts fallback
            if (name.IndexOf("Artifact", StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("stalker", StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.StartsWith("ph_", StringComparison.OrdinalIgnoreCase))
            {
                // Tiers are checked from highest down, so a name matching two tiers gets the
                // higher bonus. Any artifact-like name that matches no tier still gets 5 kg.
                if (name.IndexOf("Goldfish", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Hypercube", StringComparison.OrdinalIgnoreCase) >= 0)
                    return 15f;
                if (name.IndexOf("Gravi", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Kolobok", StringComparison.OrdinalIgnoreCase) >= 0)
                    return 10f;
                if (name.IndexOf("Snowflake", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Moonlight", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Flash", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Spring", StringComparison.OrdinalIgnoreCase) >= 0)
                    return 7f;
                if (name.IndexOf("Nightstar", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Night_Star", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Soul", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Meat", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Battery", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Sparkler", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Bubble", StringComparison.OrdinalIgnoreCase) >= 0)
                    return 5f;
                return 5f;
            }

            // 3. General Effects Scanner fallback for other props/backpacks
            try
            {
                // Adds the first value of every CarryCapacity passive effect across all effect
                // groups; other values and other effect types are ignored. Only a positive sum is
                // returned, and any exception ends in 0.
                if (iv.ItemClass.Effects != null && iv.ItemClass.Effects.EffectGroups != null)
                {
                    float effectBonus = 0f;
                    for (int j = 0; j < iv.ItemClass.Effects.EffectGroups.Count; j++)
                    {
                        MinEffectGroup g = iv.ItemClass.Effects.EffectGroups[j];
                        if (g != null && g.PassiveEffects != null)
                        {
                            for (int k = 0; k < g.PassiveEffects.Count; k++)
                            {
                                PassiveEffect pe = g.PassiveEffects[k];
                                if (pe != null && pe.Type == PassiveEffects.CarryCapacity)
                                {
                                    if (pe.Values != null && pe.Values.Length > 0)
                                    {
                                        effectBonus += pe.Values[0];
                                    }
                                }
                            }
                        }
                    }
                    if (effectBonus > 0f)
                    {
                        return effectBonus;
                    }
                }
            }
            catch
            {
            }

            return 0f;
        }

        /// <summary>
        /// Exact-name backpack tiers, shared by both name families: tiers 1 through 5 add 10 kg
        /// each step, tier 6 adds 65 and tier 7 adds 80. Because matching is exact, a name with
        /// extra characters after the number gets 0.
        /// </summary>
        public static float GetBackpackWeightBonus(string itemName)
        {
            if (string.IsNullOrEmpty(itemName)) return 0f;

            if (itemName.Equals("ilubluchernihBackpack1", StringComparison.OrdinalIgnoreCase) || itemName.Equals("pgzBackpack1", StringComparison.OrdinalIgnoreCase)) return 10.0f;
            if (itemName.Equals("ilubluchernihBackpack2", StringComparison.OrdinalIgnoreCase) || itemName.Equals("pgzBackpack2", StringComparison.OrdinalIgnoreCase)) return 20.0f;
            if (itemName.Equals("ilubluchernihBackpack3", StringComparison.OrdinalIgnoreCase) || itemName.Equals("pgzBackpack3", StringComparison.OrdinalIgnoreCase)) return 30.0f;
            if (itemName.Equals("ilubluchernihBackpack4", StringComparison.OrdinalIgnoreCase) || itemName.Equals("pgzBackpack4", StringComparison.OrdinalIgnoreCase)) return 40.0f;
            if (itemName.Equals("ilubluchernihBackpack5", StringComparison.OrdinalIgnoreCase) || itemName.Equals("pgzBackpack5", StringComparison.OrdinalIgnoreCase)) return 50.0f;
            if (itemName.Equals("ilubluchernihBackpack6", StringComparison.OrdinalIgnoreCase) || itemName.Equals("pgzBackpack6", StringComparison.OrdinalIgnoreCase)) return 65.0f;
            if (itemName.Equals("ilubluchernihBackpack7", StringComparison.OrdinalIgnoreCase) || itemName.Equals("pgzBackpack7", StringComparison.OrdinalIgnoreCase)) return 80.0f;

            return 0f;
        }

        /// <summary>
        /// Player weight label: red with a (!) suffix once over the limit, yellow from 85% of it,
        /// green below that, with the same "kg" fallback for the unit. Example with max 60: 51 is
        /// exactly 85%, so "51.0 / 60.0" shows yellow.
        /// </summary>
        public static string FormatWeightString(float cur, float max)
        {
            string color;
            if (cur > max) color = "[FF3333]";
            else if (cur >= max * 0.85f) color = "[FFFF00]";
            else color = "[00FF00]";

            string unit = Localization.Get("xuiWeightKg", false);
            if (string.IsNullOrEmpty(unit) || unit == "xuiWeightKg") unit = "kg";

            if (cur <= max)
            {
                return string.Format("{0}{1:F1} / {2:F1} {3}[-]", color, cur, max, unit);
            }
            else
            {
                return string.Format("{0}{1:F1} / {2:F1} {3} (!)[-]", color, cur, max, unit);
            }
        }

        /// <summary>
        /// Sums every non-empty stack at full weight, so backpacks stored in the bag count with
        /// their contents. A null bag or a null slot array gives 0.
        /// </summary>
        public static float CalculateBagTotalWeight(Bag bag)
        {
            if (bag == null) return 0f;
            float total = 0f;
            ItemStack[] slots = bag.GetSlots();
            if (slots != null)
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    ItemStack s = slots[i];
                    if (s != null && !s.IsEmpty())
                    {
                        total += GetItemStackWeight(s);
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Vehicle cargo is its storage bag plus the base weight of each installed mod, so a mod
        /// both changes the limit and counts as load. modVehicleArmor lowers a truck's limit by 25
        /// kg and adds 40 kg of cargo; modVehicleStorage adds 40 kg of limit and 10 kg of load.
        /// </summary>
        public static float CalculateVehicleCargoWeight(EntityVehicle ev)
        {
            if (ev == null) return 0f;
            float total = 0f;

            if (ev.bag != null)
            {
                total += CalculateBagTotalWeight(ev.bag);
            }

            Vehicle vehicleData = ev.GetVehicle();
            if (vehicleData != null && vehicleData.itemValue != null && vehicleData.itemValue.Modifications != null)
            {
                for (int i = 0; i < vehicleData.itemValue.Modifications.Length; i++)
                {
                    var mod = vehicleData.itemValue.Modifications[i];
                    if (mod != null && !mod.IsEmpty())
                    {
                        // Empty mod slots are skipped, and GetItemBaseWeight returns 0 for a mod
                        // without a class.
                        total += GetItemBaseWeight(mod);
                    }
                }
            }

            return total;
        }
    }
}
