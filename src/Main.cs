using System.Reflection;
using UnityEngine;
using UnityModManagerNet;

namespace TaiWuFamily
{
    public class Settings : UnityModManager.ModSettings
    {
        public KeyCode key = KeyCode.F;
    }

    public static class Main
    {
        public static Settings settings;

        /// <summary>
        /// The mod loader's entry, named in Info.json. Settings.xml in the mod's folder is read
        /// when there is one, and this assembly's patches are applied under the mod's id.
        /// </summary>
        public static bool Load(UnityModManager.ModEntry modEntry)
        {
            settings = UnityModManager.ModSettings.Load<Settings>(modEntry);
            new HarmonyLib.Harmony(modEntry.Info.Id).PatchAll(Assembly.GetExecutingAssembly());
            return UI.Load();
        }
    }
}
