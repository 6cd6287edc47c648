/*
 * Shows log lines in a scrolling list framed by a thin outline, and copies every line to the
 * shared IPUtilLogger as it is added.
 */
using System.Windows.Forms;
using WindowlessControls;
using System.Drawing;

namespace WMIPUtil
{
    class LogControl : OverlayPanel
    {
        ItemsControl myItemsControl;
        VerticalStackPanelHost myScrollHost;
        /// <summary>
        /// True until the first entry after construction or Clear; its value is passed to the
        /// logger's Timestamp flag for the next entry.
        /// </summary>
        bool myIsClear;

        public LogControl()
        {
            myItemsControl = new ItemsControl();
            myScrollHost = new VerticalStackPanelHost();
            myIsClear = true;

            myScrollHost.AutoScroll = true;
            myScrollHost.BackColor = myItemsControl.BackColor = Color.Transparent;

            OverlayPanel overlay = new OverlayPanel();
            overlay.Margin = new Thickness( 2, 2, 2, 2 );
            overlay.Controls.Add( myScrollHost );

            myItemsControl.Control = new StackPanel();
            myItemsControl.DeselectOnFocusLost = true;

            // The unfilled rectangle draws the outline, and the 2-pixel margin on the inner
            // overlay keeps the list inside it.
            WindowlessRectangle r = new WindowlessRectangle();
            r.Filled = false;
            r.Color = SystemColors.ControlDarkDark;
            Controls.Add( r );
            Controls.Add( overlay );
            myScrollHost.Control.Controls.Add( myItemsControl );

            FitHeightControl = overlay;
            FitWidthControl = overlay;
        }

        public void Log( string entry )
        {
            IPUtilLogger.Logger.Timestamp = myIsClear;
            IPUtilLogger.Log( entry );
            myItemsControl.Items.Add( entry );
            // Selecting the last index marks the entry just added.
            myItemsControl.SelectedIndex = myItemsControl.Items.Count - 1;
            myIsClear = false;
        }

        public void Clear()
        {
            myIsClear = true;
            myItemsControl.Items.Clear();
        }
    }
}
