// A small working replacement for the ManagedWinapi library, which no package registry serves:
// only the members that LaptopKeyboardView calls. It registers a system-wide hotkey with user32
// for a message-only window, which raises HotkeyPressed when Windows sends it WM_HOTKEY.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ManagedWinapi
{
    public class Hotkey : IDisposable
    {
        private const int WM_HOTKEY = 0x0312;
        private static readonly IntPtr HWND_MESSAGE = new IntPtr(-3);
        private static int nextId = 1;

        private readonly int id = nextId++;
        private readonly MessageWindow window;
        private bool enabled;

        public Hotkey()
        {
            window = new MessageWindow(this);
        }

        public event EventHandler HotkeyPressed;

        public Keys KeyCode { get; set; }

        /// <summary>
        /// True registers KeyCode system-wide, and throws HotkeyAlreadyInUseException where Windows
        /// refuses it; false unregisters it.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (value == enabled)
                    return;
                if (value && !RegisterHotKey(window.Handle, id, 0, (uint)KeyCode))
                    throw new HotkeyAlreadyInUseException();
                if (!value)
                    UnregisterHotKey(window.Handle, id);
                enabled = value;
            }
        }

        public void Dispose()
        {
            Enabled = false;
            window.DestroyHandle();
        }

        private class MessageWindow : NativeWindow
        {
            private readonly Hotkey hotkey;

            public MessageWindow(Hotkey hotkey)
            {
                this.hotkey = hotkey;
                CreateHandle(new CreateParams { Parent = HWND_MESSAGE });
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_HOTKEY && hotkey.HotkeyPressed != null)
                    hotkey.HotkeyPressed(hotkey, EventArgs.Empty);
                base.WndProc(ref m);
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }

    public class HotkeyAlreadyInUseException : Exception
    {
    }
}
