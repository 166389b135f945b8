// Stand-in for Microsoft.WindowsCE.Forms.InputPanel of the .NET Compact Framework (Windows Mobile): the soft
// keyboard (SIP). The desktop has none: the stand-in keeps its state and tells the forms when it "opens".
using System;
using System.ComponentModel;
using System.Drawing;

using Imps.Client.Mobile.Api;

namespace Microsoft.WindowsCE.Forms
{
    /// <summary>
    /// The soft input panel of the phone's screen (240 x 320, a 26-pixel title bar on top, the panel 80 pixels high
    /// at the bottom).
    /// </summary>
    public class InputPanel : Component
    {
        #region Fields

        private const int ScreenWidth = PhoneStore.ScreenWidth;
        private const int ScreenHeight = PhoneStore.ScreenHeight;
        private const int TitleBarHeight = 26;
        private const int PanelHeight = 80;

        private bool _enabled;

        #endregion

        /// <summary>
        /// Raised when the panel opens or closes.
        /// </summary>
        public event EventHandler EnabledChanged;

        /// <summary>
        /// Whether the panel is open.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (EnabledChanged != null)
                    EnabledChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Where the open panel lies on the screen; empty when it is closed.
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                if (!_enabled)
                    return Rectangle.Empty;
                return new Rectangle(0, ScreenHeight - PanelHeight, ScreenWidth, PanelHeight);
            }
        }

        /// <summary>
        /// The part of the desktop (below the title bar) that the panel does not cover.
        /// </summary>
        public Rectangle VisibleDesktop
        {
            get
            {
                return new Rectangle(0, TitleBarHeight, ScreenWidth, ScreenHeight - TitleBarHeight - Bounds.Height);
            }
        }
    }
}
