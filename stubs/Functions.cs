// Stand-ins for the Windows calls of the framework: the finish sound (no sound device here), the
// shutdown after conversion (logs the request, never shuts this machine down) and the theme query.
using System.Windows.Forms;
using NLog;

namespace DVDVideoSoft.Utils
{
	public static class Functions
	{
		private static readonly Logger Log = LogManager.GetCurrentClassLogger ();

		public enum FinishSound
		{
			Success,
			Stopped
		}

		public static void PlayFinishSound ( FinishSound sound )
		{
			if ( Log.IsInfoEnabled )
			{
				Log.Info ( "Finish sound: " + sound );
			}
		}

		public static void Shutdown ( bool force, bool powerOff )
		{
			if ( Log.IsInfoEnabled )
			{
				Log.Info ( "Shutdown requested (force: " + force + ", power off: " + powerOff + "); not done by this stand-in" );
			}
		}
	}

	public static class NativeMethods
	{
		/// <summary>Non-zero when visual styles are in use, like the Windows call.</summary>
		public static int IsThemeActive ()
		{
			return Application.RenderWithVisualStyles ? 1 : 0;
		}
	}
}
