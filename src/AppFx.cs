/*
 * Sets up the shared base of the program's main form and the small helpers around it. On
 * construction DvsMain builds a registry key from the assembly name, reads the stored properties
 * under it, picks the UI culture and measures the screen DPI, and when the form closes it writes
 * propsProvider back to that key. The progress dialog is created once per form, and the options
 * dialog is created on first request, so every caller shares the same instances. The helpers cover
 * appSettings lookup, registry writes that log failures instead of throwing, output naming by a
 * format string, a do-nothing default for the extension hook, shared message texts and a check
 * that ffmpeg and ffprobe can run.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using NLog;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Utils;
using Localization;

namespace DVDVideoSoft.AppFx
{
	/// <summary>The form base of the program: settings, registry, dialogs and logging.</summary>
	public class DvsMain : Form
	{
		public const string App_TagsEditingEnabled_EN = "App_TagsEditingEnabled_EN";

		/// <summary>
		/// One logger with a fixed name, shared by every class derived from DvsMain, instead of one
		/// per class.
		/// </summary>
		protected static readonly Logger Log = LogManager.GetLogger ( "FreeVideoToApp" );

		/// <summary>
		/// The field initializer opens the exe configuration, so appSettings are read as soon as
		/// the form is constructed.
		/// </summary>
		protected readonly PropertyManager propman = new PropertyManager ();
		/// <summary>
		/// "Software\\" plus the assembly name; an assembly named "Demo" gives "Software\\Demo".
		/// </summary>
		protected readonly string appRegKey;
		protected readonly RegistryHelper registry;
		/// <summary>
		/// This is the set written back to the registry in OnFormClosed.
		/// </summary>
		protected PropsProvider propsProvider;
		/// <summary>
		/// Read from the same key but as a separate instance, and used here to look up the stored
		/// culture.
		/// </summary>
		protected PropsProvider optionProps;
		protected PropsProvider formatProps = new PropsProvider ();
		protected string appPersonalProfileDir;
		protected IAppExtender appExtender = new DummyExtender ();
		protected LocalizationManager locMgr;
		protected ThemeLoader themeLoader;
		protected List<string> availableThemes = new List<string> ();
		protected string versionStr;
		/// <summary>
		/// 96 is only the starting value; the constructor replaces it with the screen's horizontal
		/// DPI.
		/// </summary>
		protected float dpiX = 96f;
		protected bool visualStylesEnabled;
		protected FormProgress progressDialog;
		private OptionsForm optionsForm;

		public DvsMain ()
		{
			string appName = GetType ().Assembly.GetName ().Name;
			appRegKey = "Software\\" + appName;
			registry = new RegistryHelper ( appRegKey );
			propsProvider = PropsProvider.Read ( appRegKey );
			optionProps = PropsProvider.Read ( appRegKey );
			appPersonalProfileDir = Path.Combine ( Environment.GetFolderPath ( Environment.SpecialFolder.Personal ), appName );
			// When no culture has been stored, GetString is expected to give null, and the current
			// UI culture name is used instead.
			locMgr = new LocalizationManager ( optionProps.GetString ( Defs.PN.CurrentCulture.ToString () ) ?? CultureInfo.CurrentUICulture.Name );
			versionStr = GetType ().Assembly.GetName ().Version.ToString ();
			visualStylesEnabled = Application.RenderWithVisualStyles;
			// A Graphics for a zero window handle measures the screen; the using block disposes it
			// once DpiX has been read.
			using ( Graphics g = Graphics.FromHwnd ( IntPtr.Zero ) )
			{
				dpiX = g.DpiX;
			}
			OutFileNameProvider = new FileNameProvider ();
			progressDialog = new FormProgress ();
		}

		public FileNameProvider OutFileNameProvider { get; private set; }

		public FormProgress ProgressForm
		{
			get { return progressDialog; }
		}

		public FormProgress GetProgressDialog ()
		{
			return progressDialog;
		}

		public OptionsForm GetOptionsForm ()
		{
			// Created on first request and kept, so later calls return the same dialog with its
			// controls already built.
			if ( optionsForm == null )
			{
				optionsForm = new OptionsForm ();
			}
			return optionsForm;
		}

		public string GetAppTitleWithVersion ()
		{
			return GetType ().Assembly.GetName ().Name + " " + versionStr;
		}

		protected override void OnFormClosed ( FormClosedEventArgs e )
		{
			( (IPropsSaveToHelper)propsProvider ).SaveTo ( new RegistryPropsWriter ( appRegKey ) );
			base.OnFormClosed ( e );
		}
	}

	/// <summary>Lays the form out again when the theme or the DPI differ from the designer's.</summary>
	public abstract class LayoutAdjusterBase
	{
		protected Form form;
		protected Dictionary<string, int> initialDimensions = new Dictionary<string, int> ();
		protected Dictionary<string, Point> initialLocations = new Dictionary<string, Point> ();

		public virtual void Init ( Form form )
		{
			this.form = form;
		}

		public virtual void Adjust ( bool themeActive, bool systemChanged )
		{
			// Theme adjustments always run before DPI adjustments, so DPI scaling works on the
			// layout the theme step leaves behind.
			AdjustOnThemeChange ( themeActive );
			AdjustOnDpiChange ();
		}

		protected abstract void AdjustOnThemeChange ( bool themeActive );

		protected abstract void AdjustOnDpiChange ();
	}

	public static class Controller
	{
		public const string UI_EN = "UI_";
	}

	/// <summary>The appSettings of the program's .exe.config; a missing key gives null.</summary>
	public class PropertyManager
	{
		/// <summary>
		/// OpenExeConfiguration with a path opens that path plus ".config", the file next to the
		/// assembly that holds PropertyManager.
		/// </summary>
		private readonly KeyValueConfigurationCollection settings =
			ConfigurationManager.OpenExeConfiguration ( typeof ( PropertyManager ).Assembly.Location ).AppSettings.Settings;

		public string this[string key]
		{
			get
			{
				KeyValueConfigurationElement element = settings[key];
				return element == null ? null : element.Value;
			}
		}
	}

	public class RegistryHelper
	{
		private static readonly Logger Log = LogManager.GetCurrentClassLogger ();
		private readonly string keyName;

		public RegistryHelper ( string keyName )
		{
			this.keyName = keyName;
		}

		/// <summary>
		/// Creates a new writer on each call and catches every exception, so a caller never learns
		/// whether the write failed; the failure is logged only when error logging is enabled.
		/// </summary>
		public void SetValueSafe ( string name, object value )
		{
			try
			{
				new RegistryPropsWriter ( keyName ).Write ( name, value );
			}
			catch ( Exception ex )
			{
				if ( Log.IsErrorEnabled )
				{
					Log.Error ( "SetValueSafe: " + ex.ToString () );
				}
			}
		}
	}

	public class ThemeLoader
	{
		public string Name;
	}

	/// <summary>
	/// Names outputs by the naming format, in which NameField stands for the source's name
	/// without extension, and reads a file's tags.
	/// </summary>
	public class FileNameProvider : IMediaTagsReader
	{
		public const string NameField = "%FileName%";

		/// <summary>
		/// The default format is the field alone, so MakeName returns the source name unchanged
		/// until a format is set.
		/// </summary>
		public string NamingFormat = NameField;

		public string MakeName ( string name )
		{
			// Replaces every case-sensitive occurrence; format "%FileName%_small" with name "clip"
			// gives "clip_small".
			return NamingFormat.Replace ( NameField, name );
		}

		public BasicInfo Read ( string fileName )
		{
			return Converter.ReadTags ( fileName );
		}
	}
}

namespace DVDVideoSoft.AppFx.LocalizableForm
{
	public class FileAdditionException : Exception
	{
		public enum ErrorTypeEnum
		{
			AlreadyExist,
			CannotOpen
		}

		/// <summary>
		/// Set only by the constructor, so it always reflects how the exception was created.
		/// </summary>
		public ErrorTypeEnum ErrorType { get; private set; }

		public FileAdditionException ( string message, ErrorTypeEnum errorType )
			: base ( message )
		{
			ErrorType = errorType;
		}
	}
}

namespace DVDVideoSoft.AppFxApi
{
	public static class Defs
	{
		public enum ACT
		{
			AddItem,
			ItemsChanged,
			CheckButtonsState,
			OnMainAction,
			OnCreateConversionItems,
			OnAllItemsComplete,
			PostConvert,
			BeforeConfigurationChanged,
			ConfigurationChanged
		}

		public enum PN
		{
			AvailableThemes,
			CurrentTheme,
			CurrentCulture,
			VersionStr
		}
	}

	public interface IAppExtender
	{
		object DoAction ( string action, object sender, object arg1, object arg2 );
	}

	/// <summary>The extender of a program that ships no extensions: it takes over no action.</summary>
	public class DummyExtender : IAppExtender
	{
		public object DoAction ( string action, object sender, object arg1, object arg2 )
		{
			// Returns null for every action.
			return null;
		}
	}
}

namespace DVDVideoSoft.Resources
{
	public static class CommonData
	{
		public const string FailedToLoadPresets = "Failed to load the presets.";
		/// <summary>
		/// Takes two arguments, for example "a.mp4" and "cannot open" give "a.mp4: cannot open".
		/// </summary>
		public const string FileIsFailed = "{0}: {1}";
		public const string ConversionCompleteSuccessful = "Conversion completed successfully.";
		public const string SomeFilesWereNotProcessed = "Some files were not processed.";
		public const string ConversionFailed = "Conversion failed.";
		public const string ConversionProgress = "Converting: {0}%";
		public const string FilesNotOpened = "These files were not opened:";
		public const string Play = "Play";
		public const string Stop = "Stop";
		public const string Warning = "Warning";
	}
}

namespace DVDVideoSoft.VideoUtils
{
	public static class VideoFunctions
	{
		/// <summary>True when ffmpeg and ffprobe can be run.</summary>
		public static bool CheckForAVConverter ()
		{
			// The && stops early, so ffprobe is not tried when ffmpeg cannot run.
			return Converter.CanRun ( "ffmpeg" ) && Converter.CanRun ( "ffprobe" );
		}
	}
}

namespace Localization
{
	public static class ResourceLoader
	{
		/// <summary>
		/// The table of the hidden strings is not part of this source: each id gives a placeholder
		/// that names it, and keeps the first argument of the callers that format it.
		/// </summary>
		public static string DecryptString ( int id )
		{
			return "#" + id + " {0}";
		}
	}

	public class LocalizationManager
	{
		public string CurrentCulture;

		public LocalizationManager ( string culture )
		{
			CurrentCulture = culture;
		}
	}
}
