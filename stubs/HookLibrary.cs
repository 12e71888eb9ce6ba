// Stand-in for HookLibrary, not a system-wide hook: KeyboardHook raises KeyPressed when Ctrl and its
// letter go down in any window of this program (a message filter on WM_KEYDOWN).
using System;
using System.Linq;
using System.Windows.Forms;

namespace HookLibrary
{
    public class KeyboardHookEventArgs : EventArgs { }

    public class KeyboardHook : IMessageFilter
    {
        private Keys key;
        public event EventHandler<KeyboardHookEventArgs> KeyPressed;

        public KeyboardHook(string letter)
        {
            key = (Keys)letter.ToUpper().FirstOrDefault();
            Application.AddMessageFilter(this);
        }

        public bool PreFilterMessage(ref Message m)
        {
            const int WM_KEYDOWN = 0x100;
            if (m.Msg != WM_KEYDOWN || (Keys)(int)m.WParam != key || (Control.ModifierKeys & Keys.Control) == 0 || KeyPressed == null) return false;
            KeyPressed(this, new KeyboardHookEventArgs());
            return true;
        }
    }
}
