/*
 * Runs once when the mod loads: InitMod creates one Harmony instance and applies every patch class
 * in this assembly inside a try block.
 */
using System;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace WeightSystem
{
    public class WeightSystemModInit : IModApi
    {
        public void InitMod(Mod _modInstance)
        {
            // Any exception is logged here rather than thrown out of InitMod.
            try
            {
                var harmony = new Harmony("com.ralbezo.weightsystem");
                // Scans only this assembly for Harmony patch attributes.
                harmony.PatchAll(Assembly.GetExecutingAssembly());
                
                Debug.Log("[WeightSystem] Weight-Based Encumbrance & Inventory System initialized successfully.");
            }
            catch (Exception ex)
            {
                Debug.LogError($"[WeightSystem] Error initializing mod: {ex}");
            }
        }
    }
}
