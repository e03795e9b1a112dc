/*
 * Builds an on-screen keyboard window. At construction the layout strings are applied to the
 * canvas's existing buttons, giving each its label, size, position and the key name it passes to
 * the shared VirtualKeyboard resource. Button handlers forward that name to VirtualKeyboard as a
 * press-and-release or a press-and-hold. Once loaded, the window is made non-activating and
 * NumLock is registered as a global hotkey that toggles it. Every hide and close path calls
 * ReleaseStickyKeys first, and closing disposes the hotkey.
 */
using System;
using System.Linq;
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
            // Must be set before any button or hotkey handler runs, since each of them calls into
            // it.
            virtualKeyboard = (VirtualKeyboard)this.FindResource("virtualKeyboard");
            PlaceKeys();
        }

        private const int KeySize = 40;

        // The canvas's buttons in order, a row a line. Each key is "VK name:label:width in pixels":
        // the label defaults to the name without KEY_, the width to KeySize, and a key with no
        // name sends nothing.
        private static readonly string[] rows =
        {
            "ESCAPE:Esc F1 F2 F3 F4 F5 F6 F7 F8 F9 F10 F11 F12",
            "OEM_3:` KEY_1 KEY_2 KEY_3 KEY_4 KEY_5 KEY_6 KEY_7 KEY_8 KEY_9 KEY_0 OEM_MINUS:- OEM_PLUS:= BACK:Backspace:80",
            "TAB:Tab:60 KEY_Q KEY_W KEY_E KEY_R KEY_T KEY_Y KEY_U KEY_I KEY_O KEY_P OEM_4:[ OEM_6:] OEM_5:\\:60",
            "CAPITAL:Caps:70 KEY_A KEY_S KEY_D KEY_F KEY_G KEY_H KEY_J KEY_K KEY_L OEM_1:; OEM_7:' RETURN:Enter:90",
            "LSHIFT:Shift:90 KEY_Z KEY_X KEY_C KEY_V KEY_B KEY_N KEY_M OEM_COMMA:, OEM_PERIOD:. OEM_2:/ RSHIFT:Shift:110",
            "LCONTROL:Ctrl:50 LWIN:Win:50 MENU:Alt:50 SPACE:Space:290 MENU:Alt:50 RCONTROL:Ctrl:50 :Hide:60",
        };

        /// <summary>
        /// Buttons are taken from keyboard.Children in the order of the layout strings, so the
        /// canvas must hold at least as many buttons as keys, in that order. Each row starts at
        /// left 0 and its keys sit side by side, and the canvas takes the widest row's width. Here
        /// every row sums to 600 (for example 13 keys of 40 plus Backspace at 80), so the canvas is
        /// 600 by 240.
        /// </summary>
        private void PlaceKeys()
        {
            int i = 0;
            double width = 0;
            for (int row = 0; row < rows.Length; row++)
            {
                double left = 0;
                foreach (string[] key in rows[row].Split(' ').Select(k => k.Split(':')))
                {
                    Button b = (Button)keyboard.Children[i++];
                    // The nameless Hide key is given no CommandParameter here, so pressing it
                    // sends nothing.
                    if (key[0] != "")
                        b.CommandParameter = key[0];
                    // KEY_Q is labelled Q, while names without KEY_, such as F1, are shown
                    // unchanged.
                    b.Content = key.Length > 1 ? key[1] : key[0].Replace("KEY_", "");
                    // A width that is not an integer makes int.Parse throw, which stops
                    // construction.
                    b.Width = key.Length > 2 ? int.Parse(key[2]) : KeySize;
                    b.Height = KeySize;
                    Canvas.SetLeft(b, left);
                    Canvas.SetTop(b, row * KeySize);
                    left += b.Width;
                }
                width = Math.Max(width, left);
            }
            keyboard.Width = width;
            keyboard.Height = rows.Length * KeySize;
        }

        public VirtualKeyboard virtualKeyboard;

        private void TransparentWindow_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            NativeWin32.GetWindowLong(hwnd, NativeWin32.GWL_EXSTYLE);
            // WS_EX_NOACTIVATE keeps clicks on the keyboard from activating it, so keystrokes go
            // to the window that was in use. The handle exists by Loaded, which is why this runs
            // here.
            NativeWin32.SetWindowLong(hwnd, NativeWin32.GWL_EXSTYLE, NativeWin32.WS_EX_NOACTIVATE);
            RegisterHotkey();
        }

        private ManagedWinapi.Hotkey hotkey;

        private void RegisterHotkey()
        {
            hotkey = new ManagedWinapi.Hotkey();
            hotkey.KeyCode = System.Windows.Forms.Keys.NumLock;
            hotkey.HotkeyPressed += new EventHandler(hotkey_HotkeyPressed);

            // If NumLock is already taken, the user is told and the window works without a hotkey.
            // The hotkey field stays assigned, so Closed can still dispose it.
            try
            {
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
                // A button with no key name sends nothing.
                virtualKeyboard.PressAndRelease(param);
            }
        }

        private void Button_PressAndHold(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            string param = "";
            if (b.CommandParameter != null)
                param = b.CommandParameter.ToString();

            // Unlike press-and-release, a button with no key name still calls PressAndHold,
            // passing an empty string.
            virtualKeyboard.PressAndHold(param);
        }

        private void Button_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging a key with the left button held down.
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
            virtualKeyboard.ReleaseStickyKeys();
            this.hotkey.Dispose();
        }

        private void TransparentWindow_Activated(object sender, EventArgs e)
        {
            // Activating the window shows it again.
            this.Show();
        }
    }
}
