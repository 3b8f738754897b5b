/*
 * Checks that the window opens and closes through the settings key with Ctrl held or through the
 * close button. Also checks what that does to the canvas objects and to the cursor lock that the
 * game sets.
 */
using TaiWuFamily;
using UnityEngine;

public class LoadTests
{
    [Fact]
    public void Load_creates_the_overlay_that_opens_on_the_settings_key()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // The default key is F, so after this file only G with Ctrl must open the window.
        File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<Settings><key>G</key></Settings>");
        var ui = Host.Load(folder: folder);
        Assert.Contains(GameObject.All, g => g.GetComponent<UI>() == ui);
        Host.Press(KeyCode.F);
        Assert.False(ui.Opened);
        Host.Press(KeyCode.G);
        Assert.True(ui.Opened);
    }

    [Fact]
    public void Ctrl_and_the_key_or_the_close_button_toggle_the_window_canvas_and_cursor()
    {
        var ui = Host.Load();
        Screen.lockCursor = true;
        // F released without Ctrl held must not open the window.
        Host.Frame(f => f.Released.Add(KeyCode.F));
        Assert.False(ui.Opened);

        Assert.StartsWith("== window 977", Host.Press(KeyCode.F)[0]);
        Assert.Equal((CursorLockMode.None, true), Host.Cursor());
        Assert.Single(GameObject.All, g => g.GetComponent<Canvas>() != null);
        // RightControl counts as Ctrl too. Closing draws nothing, puts back the lock set before
        // opening, and removes every Canvas and Image object.
        Assert.Empty(Host.Frame(f => { f.Held.Add(KeyCode.RightControl); f.Released.Add(KeyCode.F); }));
        Assert.Equal((CursorLockMode.Locked, false), Host.Cursor());
        Assert.DoesNotContain(GameObject.All, g => g.GetComponent<Canvas>() != null || g.GetComponent<UnityEngine.UI.Image>() != null);

        Host.Press(KeyCode.F);
        Assert.Empty(Host.Click("×"));
        Assert.False(ui.Opened);
        Assert.Equal((CursorLockMode.Locked, false), Host.Cursor());
    }

    [Fact]
    public void The_games_cursor_lock_is_only_recorded_while_open_and_goes_through_while_closed()
    {
        Host.Load();
        Host.Press(KeyCode.F);
        Host.Press(KeyCode.F);
        Assert.Equal((CursorLockMode.None, true), Host.Cursor());

        Host.Press(KeyCode.F);
        // A lock the game sets while the window is open must not show yet, but takes effect once
        // the window closes.
        Screen.lockCursor = true;
        Assert.Equal((CursorLockMode.None, true), Host.Cursor());
        Host.Press(KeyCode.F);
        Assert.Equal((CursorLockMode.Locked, false), Host.Cursor());
        Screen.lockCursor = false;
        Assert.Equal((CursorLockMode.None, true), Host.Cursor());
    }
}
