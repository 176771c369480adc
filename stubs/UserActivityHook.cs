// Stand-in for the system-wide keyboard and mouse hook (namespace gma.System.Windows) that
// Harmony is built against. That library is not served by any package registry, so this file
// holds only the members MainForm uses and hooks nothing: its events are never raised.
using System.Windows.Forms;

namespace gma.System.Windows
{
    /// <summary>
    /// Stand-in for the global keyboard and mouse hook; raises no events
    /// </summary>
    public class UserActivityHook
    {
#pragma warning disable 67
        /// <summary>
        /// Raised when a key is pressed anywhere in the system
        /// </summary>
        public event KeyEventHandler KeyDown;
        /// <summary>
        /// Raised when a key is released anywhere in the system
        /// </summary>
        public event KeyEventHandler KeyUp;
        /// <summary>
        /// Raised when the mouse moves or a button is pressed anywhere in the system
        /// </summary>
        public event MouseEventHandler OnMouseActivity;
#pragma warning restore 67
        /// <summary>
        /// Stops watching the keyboard and mouse
        /// </summary>
        public void Stop()
        {
        }
    }
}
