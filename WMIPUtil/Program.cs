using System;
using System.Windows.Forms;

namespace WMIPUtil {
	static class Program {
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[MTAThread]
		static void Main() {
			// Any exception that escapes the dialogs or the forms is logged instead of being
			// rethrown.
			try {
				// Show EULA on first run (and anytime after that it has been cleared).
				if (!IPUtilSettings.EULAAccepted) {
					using (EULAForm eula = new EULAForm()) {
						// Both an OK result and the form's own accepted flag are required before
						// acceptance is stored.
						if (eula.ShowDialog() == DialogResult.OK && eula.EULAAccepted) {
							IPUtilSettings.EULAAccepted = true;
						}
						else {
							// Don't run on no.
							return;
						}
					}
				}
				// The splash form is the message loop's main form; it opens the main screen
				// itself.
				Application.Run(new SplashForm());
			} catch (Exception ex) {
				// Log any unhandled exceptions.
				IPUtilLogger.Logger.Timestamp = true;
				IPUtilLogger.Log("Unhandled Exception caused Application Crash:");
				IPUtilLogger.Logger.Timestamp = false;
				IPUtilLogger.LogException(ex);
			}
		}
	}
}
