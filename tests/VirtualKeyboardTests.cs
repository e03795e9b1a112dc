using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Wosk;
using Xunit;

/// <summary>
/// These tests send real input and read the global key state, so they need an interactive desktop
/// session.
/// </summary>
public class VirtualKeyboardTests
{
    [DllImport("user32.dll")]
    private static extern short GetAsyncKeyState(int vKey);

    private readonly VirtualKeyboard keyboard = new VirtualKeyboard();
    private readonly List<string> changed = new List<string>();

    public VirtualKeyboardTests()
    {
        // Clears presses left over from earlier tests, so each test sees only its own keys.
        PressedKeys();
        keyboard.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
    }

    /// <summary>
    /// The high bit means the key is down right now.
    /// </summary>
    private static bool IsDown(VK key) => (GetAsyncKeyState((int)key) & 0x8000) != 0;

    // Every key pressed since the last call, which clears them.
    private static VK[] PressedKeys() => Enumerable.Range(1, 255).Where(k => (GetAsyncKeyState(k) & 1) != 0).Select(k => (VK)k).ToArray();

    [Fact]
    public void PressAndReleaseTypesTheKey()
    {
        keyboard.PressAndRelease("KEY_A");

        Assert.Equal(new[] { VK.KEY_A }, PressedKeys());
        Assert.False(IsDown(VK.KEY_A));
    }

    [Fact]
    public void PressAndHoldLatchesTheModifierAndASecondPressReleasesIt()
    {
        keyboard.PressAndHold("LCONTROL");
        Assert.True(keyboard.Ctrl);
        Assert.True(IsDown(VK.CONTROL));

        keyboard.PressAndHold("LCONTROL");
        Assert.False(keyboard.Ctrl);
        Assert.False(IsDown(VK.CONTROL));
        Assert.Equal(new[] { "Ctrl", "Ctrl" }, changed);
    }

    [Fact]
    public void LatchedModifierIsDownForTheNextKeyAndReleasedAfterIt()
    {
        bool keySentBeforeRelease = false;
        keyboard.PressAndHold("LCONTROL");
        // This fires when the latch release clears Ctrl, so it records whether KEY_C had already
        // been sent.
        keyboard.PropertyChanged += (sender, e) => keySentBeforeRelease = PressedKeys().Contains(VK.KEY_C);
        Assert.True(IsDown(VK.CONTROL));

        keyboard.PressAndRelease("KEY_C");

        Assert.True(keySentBeforeRelease);
        Assert.False(IsDown(VK.CONTROL));
        Assert.False(keyboard.Ctrl);
    }

    [Fact]
    public void ReleaseStickyKeysReleasesEveryLatch()
    {
        foreach (string key in new[] { "LSHIFT", "LCONTROL", "MENU", "LWIN" })
            keyboard.PressAndHold(key);
        // Generic codes report either side, so VK.CONTROL is down after LCONTROL.
        Assert.True(IsDown(VK.SHIFT) && IsDown(VK.CONTROL) && IsDown(VK.MENU) && IsDown(VK.LWIN));

        keyboard.ReleaseStickyKeys();

        Assert.False(IsDown(VK.SHIFT) || IsDown(VK.CONTROL) || IsDown(VK.MENU) || IsDown(VK.LWIN));
        Assert.False(keyboard.Shift || keyboard.Ctrl || keyboard.Alt || keyboard.Win);
    }

    [Fact]
    public void PressAndReleaseOfAnUnknownNameSendsNothingButStillReleasesTheLatches()
    {
        keyboard.PressAndHold("RSHIFT");
        // Discards the RSHIFT press, so only what the unknown name sends is checked.
        PressedKeys();

        keyboard.PressAndRelease("NO_SUCH_KEY");

        Assert.Empty(PressedKeys());
        Assert.False(IsDown(VK.SHIFT));
        Assert.False(keyboard.Shift);
    }

    [Fact]
    public void PressAndHoldOfAnEmptyNameThrowsToItsCaller()
    {
        Assert.Throws<ArgumentException>(() => keyboard.PressAndHold(""));
    }

    [Fact]
    public void PressAndHoldOfAKeyThatIsNoModifierSendsNothing()
    {
        keyboard.PressAndHold("KEY_A");

        Assert.Empty(PressedKeys());
        Assert.Empty(changed);
    }
}
