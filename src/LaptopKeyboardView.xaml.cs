using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ManagedWinapi;

namespace Wosk
{
    /// <summary>
    /// Interaction logic for LaptopKeyboardView.xaml
    /// </summary>
    public partial class LaptopKeyboardView : Window
    {
        public LaptopKeyboardView()
        {
            InitializeComponent();
            virtualKeyboard = (VirtualKeyboard)this.FindResource("virtualKeyboard");
        }

        public VirtualKeyboard virtualKeyboard;

        private void TransparentWindow_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            NativeWin32.GetWindowLong(hwnd, NativeWin32.GWL_EXSTYLE);
            // WS_EX_NOACTIVATE keeps clicks on the keys from taking focus away from the program
            // the user is typing into. The value replaces every extended style rather than adding
            // to the one read just above.
            NativeWin32.SetWindowLong(hwnd, NativeWin32.GWL_EXSTYLE, (IntPtr)NativeWin32.WS_EX_NOACTIVATE);
            RegisterHotkey();
        }

        private ManagedWinapi.Hotkey hotkey;

        private void RegisterHotkey()
        {
            hotkey = new ManagedWinapi.Hotkey();
            hotkey.KeyCode = System.Windows.Forms.Keys.NumLock;
            hotkey.HotkeyPressed += new EventHandler(hotkey_HotkeyPressed);

            try
            {
                // Enabling registers NumLock system-wide; if another program already owns it, only
                // a message is shown and the window stays usable without the toggle.
                hotkey.Enabled = true;
            }
            catch (ManagedWinapi.HotkeyAlreadyInUseException)
            {
                MessageBox.Show("Could not register hotkey (already in use).", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void hotkey_HotkeyPressed(object sender, EventArgs e)
        {
            if (this.IsVisible)
            {
                // Held keys are released before hiding, so a modifier is not left down with no
                // visible button to release it.
                virtualKeyboard.ReleaseStickyKeys();
                this.Hide();
            }
            else
            {
                this.Show();
            }

        }

        private void Button_PressAndRelease(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            if (b.CommandParameter != null)
            {

                string param = b.CommandParameter.ToString();
                virtualKeyboard.PressAndRelease(param);
            }
        }

        private void Button_PressAndHold(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            // With no CommandParameter, an empty string is still passed on, unlike
            // press-and-release, which does nothing.
            string param = "";
            if (b.CommandParameter != null)
                param = b.CommandParameter.ToString();

            virtualKeyboard.PressAndHold(param);
        }

        private void Button_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A left press anywhere on the window that is not taken by a button starts a drag to
            // move it.
            DragMove();
        }

        private void Button_Hide(object sender, RoutedEventArgs e)
        {
            virtualKeyboard.ReleaseStickyKeys();
            this.Hide();
        }

        private void Button_Close(object sender, RoutedEventArgs e)
        {
            virtualKeyboard.ReleaseStickyKeys();
            this.Close();
        }

        private void TransparentWindow_Closed(object sender, EventArgs e)
        {
            // Closing releases any held keys and frees the NumLock registration so it does not
            // outlive the window.
            virtualKeyboard.ReleaseStickyKeys();
            this.hotkey.Dispose();
        }

        private void TransparentWindow_Activated(object sender, EventArgs e)
        {
            this.Show();
        }
    }
}
