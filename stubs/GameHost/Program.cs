/*
 * Stand-in for the game's mod loader and main loop; it is not the game's code. It loads the mods
 * installed under Mods/ as the game does (ModInfo.xml, every DLL, InitMod on each IModApi class,
 * Config/ XML appended to the game's buffs and windows), builds a world from a scenario file, runs
 * frames with the player driving the vehicle, then fills the windows and prints what the game
 * would show.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;
using UnityEngine;

namespace GameHost
{
    public static class Program
    {
        private const float FrameTime = 0.02f;

        /// <summary>
        /// The game's windows that the mod extends, with the bindings that the mod answers there.
        /// </summary>
        private static readonly Dictionary<string, string[]> WindowBindings = new Dictionary<string, string[]>
        {
            { "windowBackpack", new[] { "weightdisplay", "playerweight" } },
            { "windowVehicleStats", new[] { "cargotitle", "weighttitle", "cargoweightdisplay", "vehicleweightdisplay", "vehicleweight", "cargoweightraw", "cargomaxweightraw" } },
            { "windowVehicleStorage", new[] { "vehicleweightdisplay", "bagweightdisplay" } }
        };

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly EntityPlayerLocal player = new EntityPlayerLocal();
        private static readonly List<ItemStack> bag = new List<ItemStack>();
        private static readonly List<ItemValue> equipment = new List<ItemValue>();
        private static readonly List<ItemStack> cargo = new List<ItemStack>();
        /// <summary>
        /// Bag and equipped items in scenario order, for the inside lines.
        /// </summary>
        private static readonly List<ItemValue> placed = new List<ItemValue>();
        private static ItemValue vehicleItem;
        private static float driveSeconds = 1f;

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: GameHost SCENARIO");
                return 2;
            }

            var buffs = new XDocument(new XElement("buffs"));
            var windows = new XDocument(new XElement("windows", WindowBindings.Keys.Select(n => new XElement("window", new XAttribute("name", n)))));
            LoadMods(Path.Combine(AppContext.BaseDirectory, "Mods"), buffs, windows);
            foreach (XElement buff in buffs.Root.Elements("buff")) EntityBuffs.Defined.Add((string)buff.Attribute("name"));

            string[] lines = File.ReadAllLines(args[0]);
            for (int i = 0; i < lines.Length; i++)
            {
                string[] words = lines[i].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                if (!ReadFact(words)) Console.WriteLine($"scenario line {i + 1} skipped, cannot read: {lines[i].Trim()}");
            }

            // The world: the player seated as driver and main rider, engine running, accelerating.
            player.bag = new Bag(bag.ToArray());
            player.equipment.m_slots = equipment.ToArray();
            EntityVehicle ev = null;
            VPEngine engine = null;
            VPPedals pedals = null;
            if (vehicleItem != null)
            {
                string name = vehicleItem.ItemClass.GetItemName();
                ev = new EntityVehicle { bag = new Bag(cargo.ToArray()), hasDriver = true, AttachedMainEntity = player };
                var vehicle = new Vehicle(name, ev) { itemValue = vehicleItem, CurrentIsAccel = true, CurrentForwardVelocity = 5f, CurrentMotorTorquePercent = 1f };
                player.AttachedToEntity = ev;
                if (name.IndexOf("Bicycle", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    vehicle.Parts["pedals"] = pedals = new VPPedals { vehicle = vehicle, staminaDrain = 2f, staminaDrainTurbo = 6f };
                }
                else
                {
                    vehicle.Parts["engine"] = engine = new VPEngine { vehicle = vehicle, isRunning = true };
                }
                if (name.IndexOf("Gyro", StringComparison.OrdinalIgnoreCase) >= 0) ev.vehicleRB.velocity = new Vector3(0f, 2f, 5f);
            }

            // Unity's Time.deltaTime is read-only and measured by the engine for each frame. Here
            // it is a settable field, so the host pins it at 0.02 s and every frame of the loop
            // below lasts exactly FrameTime.
            Time.deltaTime = FrameTime;
            int frames = Math.Max(1, (int)Math.Round(driveSeconds / FrameTime));
            for (int f = 0; f < frames; f++)
            {
                player.Update();
                if (ev == null) continue;
                ev.GetVehicle().CalcEffects();
                ev.PhysicsFixedUpdate();
                engine?.ParticleEffectUpdate();
                pedals?.Update(FrameTime);
            }

            // The windows, with the labels that the mods appended to them.
            var xui = new XUi();
            xui.Vehicle.CurrentVehicle = ev;
            xui.playerUI.entityPlayer = player;
            // The game's slot encumbrance locks as many slots as _encumberedslots says.
            var backpack = new XUiC_Backpack { xui = xui, UnlockedSlots = player.bag.GetSlots().Length - (int)player.Buffs.GetCustomVar("_encumberedslots") };
            var controllers = new Dictionary<string, XUiController>
            {
                { "windowBackpack", new XUiC_BackpackWindow { xui = xui, Children = { backpack } } },
                { "windowVehicleStats", new XUiC_VehicleStats { xui = xui } },
                { "windowVehicleStorage", new XUiC_BagContainer { xui = xui, Bag = ev?.bag, WindowGroup = new XUiWindowGroup { Controller = new XUiC_BagStorageWindowGroup { Entity = ev } } } }
            };
            var labels = new List<(string Window, string Binding, XUiController Label)>();
            foreach (XElement window in windows.Root.Elements("window"))
            {
                string windowName = (string)window.Attribute("name");
                foreach (XElement label in window.Elements("label"))
                {
                    string text = (string)label.Attribute("text") ?? "";
                    var child = new XUiController { Id = (string)label.Attribute("name"), xui = xui, ViewComponent = new XUiV_Label { Text = text } };
                    controllers[windowName].Children.Add(child);
                    if (text.StartsWith("{") && text.EndsWith("}")) labels.Add((windowName, text.Trim('{', '}'), child));
                }
            }

            foreach (XUiController controller in controllers.Values) controller.Update(FrameTime);
            backpack.SetStacks(player.bag.GetSlots());
            foreach (var label in labels) ((XUiV_Label)label.Label.ViewComponent).Text = Binding(controllers[label.Window], label.Binding);

            Console.WriteLine("== Player");
            Console.WriteLine("custom variables: " + string.Join(", ", player.Buffs.CustomVars.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => $"{p.Key} {p.Value.ToString("F2", Inv)}")));
            Console.WriteLine("buffs: " + string.Join(", ", player.Buffs.Active.OrderBy(b => b, StringComparer.Ordinal)));
            Console.WriteLine($"stamina: {player.Stamina.ToString("F2", Inv)} of {player.Stats.Stamina.Max.ToString("F2", Inv)}");
            if (ev != null)
            {
                Vehicle v = ev.GetVehicle();
                Console.WriteLine("== Vehicle " + v.GetName());
                Console.WriteLine($"effects: velocity {v.EffectVelocityMaxPer.ToString("F3", Inv)}, torque {v.EffectMotorTorquePer.ToString("F3", Inv)}, fuel use {v.EffectFuelUsePer.ToString("F3", Inv)}");
                Console.WriteLine("vertical speed: " + ev.vehicleRB.velocity.y.ToString("F3", Inv));
                Console.WriteLine("engine transforms: " + (engine == null ? "no engine" : string.Join(", ", engine.ActiveTransforms.OrderBy(t => t, StringComparer.Ordinal))));
                Console.WriteLine("sounds played: " + string.Join(", ", ev.SoundsPlayed));
                Console.WriteLine("CanTurbo: " + v.CanTurbo);
            }
            Console.WriteLine("== Windows");
            foreach (var label in labels) Console.WriteLine($"{label.Window} label {label.Label.Id}: {((XUiV_Label)label.Label.ViewComponent).Text}");
            foreach (var window in WindowBindings)
            {
                foreach (string binding in window.Value) Console.WriteLine($"{window.Key} {binding}: {Binding(controllers[window.Key], binding)}");
            }
            Console.WriteLine($"backpack slots locked: {backpack.GetItemStackControllers().Count(c => c.AttributeLock)} of {player.bag.GetSlots().Length}");
            Console.WriteLine("== Item info");
            foreach (ItemStack stack in player.bag.GetSlots())
            {
                var info = new XUiC_ItemInfoWindow { xui = xui, itemStack = stack };
                Console.WriteLine($"{stack.itemValue.ItemClass.GetItemName()} x{stack.count}: {Binding(info, "itemdescription")}");
            }
            return 0;
        }

        /// <summary>
        /// Loads each mod folder that has a ModInfo.xml, in name order, and appends its Config/
        /// buffs and windows to the game's.
        /// </summary>
        private static void LoadMods(string modsDir, XDocument buffs, XDocument windows)
        {
            if (!Directory.Exists(modsDir)) return;
            foreach (string dir in Directory.GetDirectories(modsDir).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
            {
                string info = Path.Combine(dir, "ModInfo.xml");
                if (!File.Exists(info)) continue;
                Console.WriteLine("Loading mod " + XDocument.Load(info).Root.Element("Name")?.Attribute("value")?.Value);
                foreach (string dll in Directory.GetFiles(dir, "*.dll"))
                {
                    foreach (Type type in Assembly.LoadFrom(dll).GetTypes())
                    {
                        if (typeof(IModApi).IsAssignableFrom(type) && !type.IsAbstract) ((IModApi)Activator.CreateInstance(type)).InitMod(new Mod());
                    }
                }
                Append(buffs, Path.Combine(dir, "Config", "buffs.xml"));
                Append(windows, Path.Combine(dir, "Config", "XUi", "windows.xml"));
            }
        }

        /// <summary>
        /// Applies a config file's append elements: their children go under every node that the
        /// xpath selects.
        /// </summary>
        private static void Append(XDocument target, string configFile)
        {
            if (!File.Exists(configFile)) return;
            // Only append elements are applied; set, remove or any other command elements in a
            // config file are skipped. The game's XML patching carries those out as well.
            foreach (XElement append in XDocument.Load(configFile).Root.Elements("append"))
            {
                foreach (XElement node in target.XPathSelectElements((string)append.Attribute("xpath")).ToList()) node.Add(append.Elements());
            }
        }

        /// <summary>
        /// Adds one scenario line to the world; false when the line cannot be read.
        /// </summary>
        private static bool ReadFact(string[] w)
        {
            switch (w[0])
            {
                case "perk":
                    if (w.Length != 3 || !int.TryParse(w[2], out int level)) return false;
                    player.Progression.Values[w[1]] = new ProgressionValue { Level = level };
                    return true;
                case "buff":
                    if (w.Length != 2) return false;
                    EntityBuffs.Defined.Add(w[1]);
                    player.Buffs.AddBuff(w[1], -1, true, false, -1f);
                    return true;
                case "cvar":
                    if (w.Length != 3 || !float.TryParse(w[2], NumberStyles.Float, Inv, out float value)) return false;
                    player.Buffs.SetCustomVar(w[1], value, true);
                    return true;
                case "bag":
                case "cargo":
                    if (w.Length != 3 || !int.TryParse(w[2], out int count)) return false;
                    var stack = new ItemStack(new ItemValue(w[1]), count);
                    (w[0] == "bag" ? bag : cargo).Add(stack);
                    if (w[0] == "bag") placed.Add(stack.itemValue);
                    return true;
                case "equip":
                case "vehicle":
                    if (w.Length < 2) return false;
                    var item = new ItemValue(w[1], w.Skip(2).Select(m => new ItemValue(m)).ToArray());
                    if (w[0] == "vehicle") vehicleItem = item;
                    else
                    {
                        equipment.Add(item);
                        placed.Add(item);
                    }
                    return true;
                case "drive":
                    if (w.Length != 2 || !float.TryParse(w[1], NumberStyles.Float, Inv, out float seconds)) return false;
                    driveSeconds = seconds;
                    return true;
                case "inside":
                    if (w.Length != 4 || !int.TryParse(w[3], out int inside)) return false;
                    ItemValue backpack = placed.LastOrDefault(iv => iv.ItemClass.GetItemName() == w[1]);
                    if (backpack == null) return false;
                    // Kept where the backpack mod keeps them: an ItemStack[] in the item's metadata.
                    backpack.Metadata.TryGetValue("BackpackContents", out object held);
                    backpack.Metadata["BackpackContents"] = ((ItemStack[])held ?? new ItemStack[0]).Append(new ItemStack(new ItemValue(w[2]), inside)).ToArray();
                    return true;
            }
            return false;
        }

        private static string Binding(XUiController controller, string name)
        {
            string value = null;
            return controller.GetBindingValueInternal(ref value, name) ? value : "(not answered)";
        }
    }
}
