/*
 * Simulates Windows keyboard input by sending key-down and key-up events through SendInput. Shift,
 * Alt, Ctrl and Win are kept as toggled flags. Their setters send the matching down or up event
 * and raise PropertyChanged, so a bound view can show which modifiers are held. PressAndHold
 * toggles a modifier. PressAndRelease sends one ordinary key and then clears every modifier
 * through ReleaseStickyKeys, so held modifiers apply only to the next key sent that way.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;

using System.Runtime.InteropServices;

namespace Wosk
{
    public class VirtualKeyboard : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised with the public property names "Shift", "Alt", "Ctrl" or "Win"; it is null until
        /// something subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public Dictionary<VK, bool> pressedKeys = new Dictionary<VK, bool>();
        
        public VirtualKeyboard()
        {
        }
        
        /// <summary>
        /// key is parsed as a case-sensitive member name of VK, such as "A"; Enum.Parse also
        /// accepts a numeric string.
        /// </summary>
        public void PressAndRelease(String key)
        {
            // A name that does not parse, or a null key, throws here and is swallowed, so no key
            // is sent but the modifiers are still released below.
            try
            {
                VK vk = (VK)Enum.Parse(typeof(VK), key);
                SendKey(vk);
            }
            catch
            {
                
            }
            // Runs even after a failed parse and ends the one-shot combination. For example,
            // PressAndHold("SHIFT") then PressAndRelease("A") sends A while Shift is down, then
            // releases Shift.
            ReleaseStickyKeys();
        }
        
        public void ReleaseStickyKeys()
        {
            // Each public setter sends a key-up and raises its event only if its flag was set, so
            // calling this with nothing held sends no input.
            Shift = false;
            Alt = false;
            Ctrl = false;
            // The right-side flags are private properties that send nothing themselves, so
            // clearing them only resets state.
            RightShift = false;
            RightAlt = false;
            RightCtrl = false;
            Win = false;
        }
        
        /// <summary>
        /// Unlike PressAndRelease, an unknown name throws out of this method.
        /// </summary>
        public void PressAndHold(String key)
        {
            VK vk = (VK)Enum.Parse(typeof(VK), key);
            PressAndHold(vk);
        }
        
        public void PressAndHold(VK keyCode)
        {
            // Each modifier toggles: the first call sends key-down and the second sends key-up.
            // Left and right Shift or Ctrl share one flag and the generic key. Only MENU maps to
            // Alt and only LWIN maps to Win. Any other value sends nothing.
            switch (keyCode)
            {
                case VK.SHIFT:
                case VK.LSHIFT:
                case VK.RSHIFT:
                    Shift = !Shift;
                    break;
                case VK.MENU:
                    Alt = !Alt;
                    break;
                case VK.CONTROL:
                case VK.LCONTROL:
                case VK.RCONTROL:
                    Ctrl = !Ctrl;
                    break;
                case VK.LWIN:
                    Win = !Win;
                    break;
            }
        }
        
        public void PressKey(VK keyCode)
        {
                // Scan code, time and extra info are zeroed, so the key is identified by wVk alone
                // and the system supplies the timestamp.
                INPUT ip = new INPUT();

                ip.type = 1; // INPUT_KEYBOARD
                ip.ki.wScan = 0;
                ip.ki.time = 0;
                ip.ki.dwFlags = 0; // KEYEVENTF_KEYDOWN
                ip.ki.dwExtraInfo = 0;
                ip.ki.wVk = (ushort)(keyCode);
                // Marshal.SizeOf gives the unmanaged struct size that SendInput expects; the
                // return value is not checked.
                NativeWin32.SendInput(1, ref ip, Marshal.SizeOf(ip));
  
        }
        
        public void ReleaseKey(VK keyCode)
        {
                INPUT ip = new INPUT();
                ip.type = 1; // INPUT_KEYBOARD
                ip.ki.wScan = 0;
                ip.ki.time = 0;
                ip.ki.dwExtraInfo = 0;
                ip.ki.dwFlags = 2; // KEYEVENTF_KEYUP
                ip.ki.wVk = (ushort)(keyCode);
                NativeWin32.SendInput(1, ref ip, Marshal.SizeOf(ip));
            
        }
        
        /// <summary>
        /// A full keystroke: the same struct is reused and only dwFlags changes between the two
        /// events, so both carry the same key.
        /// </summary>
        public void SendKey(VK keyCode)
        {
                INPUT ip = new INPUT();
                ip.type = 1; // INPUT_KEYBOARD
                ip.ki.wScan = 0;
                ip.ki.time = 0;
                ip.ki.dwFlags = 0; // KEYEVENTF_KEYDOWN
                ip.ki.dwExtraInfo = 0;
                ip.ki.wVk = (ushort)(keyCode);
                NativeWin32.SendInput(1, ref ip, Marshal.SizeOf(ip));
                
                ip.ki.dwFlags = 2; // KEYEVENTF_KEYUP
                NativeWin32.SendInput(1, ref ip, Marshal.SizeOf(ip));

        }
       
        
        #region LeftShift RightShift property and field

        /// <summary>
        /// Shift reads as held when either side's flag is set, but its setter writes only the left
        /// flag.
        /// </summary>
        private bool _leftShift = false;
        private bool LeftShift
        {
            get { return _leftShift; }
            set { _leftShift = value; }
        }
        private bool _rightShift = false;
        private bool RightShift
        {
            get { return _rightShift; }
            set { _rightShift = value; }
        }

        public bool Shift
        {
            get
            {
                return LeftShift || RightShift;
            }
            set
            {
                // With both flags false, setting Shift to true sets LeftShift, sends SHIFT down
                // and raises "Shift"; assigning true again sends nothing.
                if (this.LeftShift != value)
                {
                    this.LeftShift = value;
                    // Press or release is chosen from the combined Shift value, whereas Alt and
                    // Ctrl choose from their left flag alone.
                    if (Shift)
                    {
                       PressKey(VK.SHIFT);
                    }
                    else
                    {
                        ReleaseKey(VK.SHIFT);
                    }
                    this.NotifyPropertyChanged("Shift");
                }
            }
        }

        #endregion

        #region LeftAlt RightAlt property and field

        private bool _leftAlt = false;
        private bool LeftAlt
        {
            get { return _leftAlt; }
            set
            {
                _leftAlt = value;
            }
        }

        private bool _rightAlt = false;
        private bool RightAlt
        {
            get { return _rightAlt; }
            set
            {
                _rightAlt = value;
            }
        }

        public bool Alt
        {
            get
            {
                return LeftAlt || RightAlt;
            }
            set
            {
                if (this.LeftAlt != value)
                {
                    this.LeftAlt = value;
                    if (LeftAlt)
                    {
                        // Alt sends the generic MENU key rather than a side-specific one.
                        PressKey(VK.MENU);
                    }
                    else
                    {
                        ReleaseKey(VK.MENU);
                    }
                    this.NotifyPropertyChanged("Alt");
                }
            }
        }

        #endregion

        #region LeftCtrl RightCtrl property and field

        private bool _LeftCtrl = false;

        private bool LeftCtrl
        {
            get { return _LeftCtrl; }
            set { _LeftCtrl = value; }
        }
        private bool _RightCtrl = false;

        private bool RightCtrl
        {
            get { return _RightCtrl; }
            set { _RightCtrl = value; }
        }
        public bool Ctrl
        {
            get
            {
                return LeftCtrl || RightCtrl;
            }
            set
            {
                if (this.LeftCtrl != value)
                {
                    this.LeftCtrl = value;
                    if (LeftCtrl)
                    {
                        PressKey(VK.CONTROL);
                    }
                    else
                    {
                        ReleaseKey(VK.CONTROL);
                    }
                    this.NotifyPropertyChanged("Ctrl");
                }
            }
        }

        #endregion


        #region LeftWin property and field
        
        // LeftWin property field
        private bool _LeftWin = false;

        private bool LeftWin
        {
            get { return _LeftWin; }
            set { _LeftWin = value; }
        }

        /// <summary>
        /// There is no right-side flag, so Win mirrors LeftWin and always sends LWIN.
        /// </summary>
        public bool Win
        {
            get
            {
                return LeftWin;
            }
            set
            {
                if (this.LeftWin != value)
                {
                    this.LeftWin = value;
                    if (LeftWin)
                    {
                        PressKey(VK.LWIN);
                    }
                    else
                    {
                        ReleaseKey(VK.LWIN);
                    }
                    this.NotifyPropertyChanged("Win");
                }
            }
        }

        #endregion


        private void NotifyPropertyChanged(String info)
        {
            // The null check matters because invoking an event that has no subscribers would
            // throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        
    }
}
