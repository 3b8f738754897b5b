// Example host: plays the game, the Unity engine and the mod loader so the mod runs here. It loads the
// save named by its argument, calls the mod's entry, then runs one frame a line of standard input:
// press <key>, click <words>, type <n> <text>, drag <dx> <dy>, lock, unlock, or an empty line.
using System;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityModManagerNet;

if (args.Length > 0)
    DateFile.Load(args[0]);
var folder = Path.GetDirectoryName(typeof(TaiWuFamily.Main).Assembly.Location);
var info = JsonSerializer.Deserialize<UnityModManager.ModInfo>(File.ReadAllText(Path.Combine(folder, "Info.json")), new JsonSerializerOptions { IncludeFields = true });
Console.WriteLine("Main.Load: " + TaiWuFamily.Main.Load(new UnityModManager.ModEntry { Info = info, Path = folder }));
string line;
while ((line = Console.ReadLine()) != null)
{
    var frame = new Frame();
    var words = line.Split(' ', 3);
    switch (words[0])
    {
        case "press":
            frame.Held.Add(KeyCode.LeftControl);
            frame.Released.Add(Enum.Parse<KeyCode>(words[1]));
            break;
        case "click":
            frame.Click = line.Substring(6);
            break;
        case "type":
            frame.Typed[int.Parse(words[1])] = words.Length > 2 ? words[2] : "";
            break;
        case "drag":
            frame.Held.Add(KeyCode.LeftControl);
            frame.Drag = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
            break;
        case "lock":
        case "unlock":
            Screen.lockCursor = words[0] == "lock";
            break;
    }
    Frame.Run(frame);
    Console.WriteLine("> " + line);
    Console.WriteLine(frame.Drawn.Count > 0 ? string.Join("\n", frame.Drawn) : "(the window is closed)");
    Console.WriteLine("cursor: " + Cursor.lockState + (Cursor.visible ? ", visible" : ", hidden"));
}
