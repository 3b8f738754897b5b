/*
 * Drives the mod the way the example host does. Each test first resets the shared static scene,
 * save and cursor, then feeds in frames built by the short helpers and reads back the lines each
 * frame drew.
 */
using TaiWuFamily;
using UnityEngine;
using UnityModManagerNet;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host as the example does: a new scene with the sample save, the mod's entry, and frames
/// of the player's input.
/// </summary>
static class Host
{
    public static UI Load(bool save = true, string folder = null)
    {
        // The scene and the save are static, so without this a test would see objects and data
        // left by the one before.
        GameObject.All.Clear();
        DateFile.instance = null;
        if (save)
            DateFile.Load(Path.Combine(AppContext.BaseDirectory, "save.txt"));
        // The cursor fields are set directly here, not through Screen.lockCursor.
        UnityEngine.Cursor.lockState = CursorLockMode.None;
        UnityEngine.Cursor.visible = true;
        Assert.True(Main.Load(new UnityModManager.ModEntry { Info = new UnityModManager.ModInfo { Id = "TaiWuFamily" }, Path = folder ?? AppContext.BaseDirectory }));
        return UI.Instance;
    }

    public static List<string> Frame(Action<Frame> input)
    {
        var frame = new Frame();
        input(frame);
        UnityEngine.Frame.Run(frame);
        // After Run, Drawn holds the repaint pass, which had none of this frame's click, typing or
        // drag.
        return frame.Drawn;
    }

    public static List<string> Press(KeyCode key) => Frame(f => { f.Held.Add(KeyCode.LeftControl); f.Released.Add(key); });

    public static List<string> Click(string words) => Frame(f => f.Click = words);

    public static List<string> Type(int field, string text) => Frame(f => f.Typed[field] = text);

    public static (CursorLockMode, bool) Cursor() => (UnityEngine.Cursor.lockState, UnityEngine.Cursor.visible);
}
