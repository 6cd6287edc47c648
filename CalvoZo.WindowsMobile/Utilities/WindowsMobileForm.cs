using System;
using System.Windows.Forms;

namespace CalvoZo.WindowsMobile.Utilities
{
    /// <summary>
    /// The base of every screen.
    /// </summary>
    public class WindowsMobileForm : Form
    {
        /// <summary>
        /// Shows the screen modally over this one and disposes it when it closes.
        /// </summary>
        protected void HandleDialog(Form form)
        {
            using (form)
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Runs the delegate on this form's thread. An EventHandler gets the first argument as its
        /// sender (this form when there is none) and EventArgs.Empty, as the screens' worker
        /// threads expect.
        /// </summary>
        public new object Invoke(Delegate method, params object[] args)
        {
            EventHandler handler = method as EventHandler;
            if (handler == null)
            {
                return base.Invoke(method, args);
            }
            object sender = args != null && args.Length > 0 ? args[0] : this;
            return base.Invoke(new MethodInvoker(delegate { handler(sender, EventArgs.Empty); }));
        }
    }
}
