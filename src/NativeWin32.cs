using System;
using System.Runtime.InteropServices;

namespace Wosk
{
    public static class NativeWin32
    {
        public const int GWL_EXSTYLE = -20;
        /// <summary>
        /// A window with this extended style is not activated when clicked, so focus stays with the
        /// window that SendInput types into.
        /// </summary>
        public const int WS_EX_NOACTIVATE = 0x08000000;

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint SendInput(uint nInputs, ref INPUT pInputs, int cbSize);

        /// <summary>
        /// Only 64-bit user32 exports this entry point, so this binding needs a 64-bit process.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")]
        public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
        public static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);
    }

    public struct KEYBDINPUT
    {
        public ushort wVk;
        public ushort wScan;
        public uint dwFlags;
        public uint time;
        public IntPtr dwExtraInfo;
    }

    public struct INPUT
    {
        public uint type;
        public KEYBDINPUT ki;
        // Win32's union is as long as MOUSEINPUT, which is 8 bytes longer than KEYBDINPUT.
        public uint unionPadding1;
        public uint unionPadding2;
    }

    /// <summary>
    /// Win32 virtual-key codes.
    /// </summary>
    public enum VK
    {
        BACK = 0x08,
        TAB = 0x09,
        RETURN = 0x0D,
        SHIFT = 0x10,
        CONTROL = 0x11,
        MENU = 0x12,
        CAPITAL = 0x14,
        ESCAPE = 0x1B,
        SPACE = 0x20,
        /// <summary>
        /// Codes count up from the first: KEY_0..KEY_9 is 0x30..0x39, and KEY_A..KEY_Z is
        /// 0x41..0x5A.
        /// </summary>
        KEY_0 = 0x30, KEY_1, KEY_2, KEY_3, KEY_4, KEY_5, KEY_6, KEY_7, KEY_8, KEY_9,
        KEY_A = 0x41, KEY_B, KEY_C, KEY_D, KEY_E, KEY_F, KEY_G, KEY_H, KEY_I, KEY_J, KEY_K, KEY_L, KEY_M,
        KEY_N, KEY_O, KEY_P, KEY_Q, KEY_R, KEY_S, KEY_T, KEY_U, KEY_V, KEY_W, KEY_X, KEY_Y, KEY_Z,
        LWIN = 0x5B,
        F1 = 0x70, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LSHIFT = 0xA0,
        RSHIFT = 0xA1,
        LCONTROL = 0xA2,
        RCONTROL = 0xA3,
        OEM_1 = 0xBA,
        OEM_PLUS = 0xBB,
        OEM_COMMA = 0xBC,
        OEM_MINUS = 0xBD,
        OEM_PERIOD = 0xBE,
        OEM_2 = 0xBF,
        OEM_3 = 0xC0,
        OEM_4 = 0xDB,
        OEM_5 = 0xDC,
        OEM_6 = 0xDD,
        OEM_7 = 0xDE
    }
}
