// Stand-in for Unity Mod Manager, the loader that reads Info.json and calls the mod's entry:
// the members that src/ calls.
using System.IO;
using System.Xml.Serialization;

namespace UnityModManagerNet
{
    public class UnityModManager
    {
        public class ModInfo
        {
            public string Id;
        }

        public class ModEntry
        {
            public ModInfo Info;
            /// <summary>
            /// The mod's folder.
            /// </summary>
            public string Path;
        }

        public class ModSettings
        {
            /// <summary>
            /// Reads Settings.xml in the mod's folder when there is one, else returns the defaults.
            /// </summary>
            public static T Load<T>(ModEntry modEntry) where T : ModSettings, new()
            {
                var path = Path.Combine(modEntry.Path, "Settings.xml");
                if (!File.Exists(path))
                    return new T();
                using (var stream = File.OpenRead(path))
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
