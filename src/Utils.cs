/*
 * Plain data types and helpers shared by the window, the converter and the preset editor. A
 * ConversionItem carries a source file with loosely typed info and track objects, and a run's
 * failures go into a ConversionErrors array, one slot per item. FileUtils builds and opens file
 * paths, and GraphicsUtils crops bitmaps. PropsProvider is a property bag read from a key under
 * HKEY_CURRENT_USER, and SaveTo writes its changed values back through a RegistryPropsWriter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Microsoft.Win32;
using NLog;

namespace DVDVideoSoft.Utils
{
	public delegate void VoidIntDelegate ( int value );

	public class BasicInfo
	{
		public string TagAlbum;
		public string TagArtist;
		public byte[] TagArtWork;
		public string TagComment;
		public string TagGenreName;
		public string TagTitle;
		public string TagTrack;
		public string TagYear;
	}

	public class ConversionInfo : BasicInfo
	{
		/// <summary>
		/// -1 means no video track chosen; Duration stays -1 while unknown.
		/// </summary>
		public int SelectedVideoTrackId = -1;
		public double Duration = -1;
		public double OriginalFrameRate;
		/// <summary>
		/// Starts with audio track 0 chosen; the window reads only the first id.
		/// </summary>
		public List<int> SelectedAudioTrackIds = new List<int> { 0 };
	}

	public class TrackSet
	{
		public class BasicTrackInfo
		{
			public int Id;
			public string Name;
		}

		public ICollection<BasicTrackInfo> Tracks = new List<BasicTrackInfo> ();
	}

	public class ConversionItem
	{
		public string FileName;
		public string OutFileName;
		public string Name;
		/// <summary>
		/// Typed object; the window casts Info to ConversionInfo and TrackSet to TrackSet.
		/// </summary>
		public object Info;
		public object TrackSet;

		public ConversionItem ( string fileName, string name, object info, object trackSet )
		{
			FileName = fileName;
			Name = name;
			Info = info;
			TrackSet = trackSet;
		}
	}

	public interface IMediaTagsReader
	{
		BasicInfo Read ( string fileName );
	}

	public class BasicErrorInfo
	{
		public string FileName;
		public string Message;

		public BasicErrorInfo ( string fileName, string message )
		{
			FileName = fileName;
			Message = message;
		}
	}

	/// <summary>The errors of one conversion run: one slot a row, null where the row converted.</summary>
	public class ConversionErrors
	{
		public BasicErrorInfo[] ErrorInfos;

		public ConversionErrors ( int count )
		{
			ErrorInfos = new BasicErrorInfo[count];
		}
	}

	public class CustomListItemRow
	{
		public string Text;

		public CustomListItemRow ( string text )
		{
			Text = text;
		}
	}

	public class CustomListItem<T> where T : CustomListItemRow
	{
		public object Object;
		public List<T> Rows = new List<T> ();

		public override string ToString ()
		{
			// Gives the first row's text, or an empty string when there are no rows.
			return Rows.Count > 0 ? Rows[0].Text : "";
		}
	}

	public static class FileUtils
	{
		private static readonly Logger Log = LogManager.GetCurrentClassLogger ();

		public static string MakeSafeName ( string name )
		{
			// Each invalid character becomes an underscore; the set comes from the platform, so on
			// Windows a:b gives a_b.
			foreach ( char c in Path.GetInvalidFileNameChars () )
			{
				name = name.Replace ( c, '_' );
			}
			return name;
		}

		/// <summary>"a.mp4" gives "a (1).mp4", or the first free index when that one exists.</summary>
		public static string AppendIndexToFileName ( string fileName )
		{
			string dir = Path.GetDirectoryName ( fileName );
			string baseName = Path.GetFileNameWithoutExtension ( fileName );
			string ext = Path.GetExtension ( fileName );
			string result;
			// The counter restarts at 1 on every call and rises past each existing file: with a
			// (1).mp4 present, a.mp4 gives a (2).mp4. A name without a folder part is checked and
			// returned bare, relative to the current folder.
			int i = 1;
			do
			{
				result = baseName + " (" + i++ + ")" + ext;
				if ( !String.IsNullOrEmpty ( dir ) )
				{
					result = Path.Combine ( dir, result );
				}
			}
			while ( File.Exists ( result ) );
			return result;
		}

		/// <summary>Opens the folder in the desktop's file manager; where there is none, the failure is logged.</summary>
		public static void OpenDirectory ( string path )
		{
			try
			{
				// Uses xdg-open on Unix and explorer.exe elsewhere; backslashes become the
				// platform separator, and the path is quoted so spaces survive.
				Process.Start ( Environment.OSVersion.Platform == PlatformID.Unix ? "xdg-open" : "explorer.exe", "\"" + path.Replace ( '\\', Path.DirectorySeparatorChar ) + "\"" );
			}
			catch ( Win32Exception ex )
			{
				if ( Log.IsErrorEnabled )
				{
					Log.Error ( "OpenDirectory: " + ex.ToString () );
				}
			}
		}

		/// <summary>Creates the folder; false when it can't be created. The alternate is where the caller falls back to.</summary>
		public static bool CreateDirectoryWithAlternate ( string path, string alternate )
		{
			try
			{
				Directory.CreateDirectory ( path );
				return true;
			}
			catch ( Exception )
			{
				return false;
			}
		}
	}

	public static class FormattingFunctions
	{
		public static bool IsTrueValue ( string value )
		{
			// Trims, then accepts 1 or true in any case: " TRUE " gives true, while yes and null
			// give false.
			return value != null && ( value.Trim () == "1" || String.Compare ( value.Trim (), "true", true ) == 0 );
		}
	}

	public static class GraphicsUtils
	{
		public static Bitmap GetBitmapClip ( Bitmap bitmap, int x, int y, int width, int height )
		{
			if ( bitmap == null )
			{
				return null;
			}
			// The rectangle is cut to the bitmap's bounds: on a 100x50 bitmap, (80, 40, 50, 50)
			// becomes (80, 40, 20, 10); no overlap gives null.
			Rectangle rect = Rectangle.Intersect ( new Rectangle ( x, y, width, height ), new Rectangle ( Point.Empty, bitmap.Size ) );
			// Clone makes a new bitmap in the source's pixel format, which the caller is left to
			// dispose.
			return rect.IsEmpty ? null : bitmap.Clone ( rect, bitmap.PixelFormat );
		}
	}

	public interface IPropsSaveToHelper
	{
		void SaveTo ( RegistryPropsWriter writer );
	}

	/// <summary>Writes values under a key of HKEY_CURRENT_USER.</summary>
	public class RegistryPropsWriter
	{
		private readonly string keyName;

		public RegistryPropsWriter ( string keyName )
		{
			this.keyName = keyName;
		}

		public void Write ( string name, object value )
		{
			// Opens or creates the key on each call.
			using ( RegistryKey key = Registry.CurrentUser.CreateSubKey ( keyName ) )
			{
				// Ints and strings are stored as they are and bools as 1 or 0; any other value,
				// null included, is skipped without error.
				if ( value is int || value is string )
				{
					key.SetValue ( name, value );
				}
				else if ( value is bool )
				{
					key.SetValue ( name, (bool)value ? 1 : 0 );
				}
			}
		}
	}

	/// <summary>
	/// A property bag. SaveTo writes only the values set since it was read, so two bags read
	/// from one key don't write back each other's old values.
	/// </summary>
	public class PropsProvider : IPropsSaveToHelper
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object> ();
		private readonly HashSet<string> changed = new HashSet<string> ();

		public static PropsProvider Read ( string keyName )
		{
			PropsProvider props = new PropsProvider ();
			// A missing key gives an empty bag rather than an error.
			using ( RegistryKey key = Registry.CurrentUser.OpenSubKey ( keyName ) )
			{
				if ( key != null )
				{
					foreach ( string name in key.GetValueNames () )
					{
						props.values[name] = key.GetValue ( name );
					}
				}
			}
			return props;
		}

		public T Get<T> ( string key, T defaultValue )
		{
			object value;
			// A missing or null value gives the default.
			if ( !values.TryGetValue ( key, out value ) || value == null )
			{
				return defaultValue;
			}
			if ( value is T )
			{
				return (T)value;
			}
			try
			{
				// Other types go through Convert.ChangeType: a stored int 1 read as bool gives
				// true, while a string like abc read as int fails and gives the default.
				return (T)Convert.ChangeType ( value, typeof ( T ) );
			}
			catch ( Exception )
			{
				return defaultValue;
			}
		}

		public string GetString ( string key )
		{
			object value;
			// Any stored value as text, so 5 gives "5"; null when absent.
			return values.TryGetValue ( key, out value ) && value != null ? value.ToString () : null;
		}

		public void Set ( string key, object value )
		{
			values[key] = value;
			// Marks the key so the next SaveTo writes it.
			changed.Add ( key );
		}

		public bool ContainsKey ( string key )
		{
			return values.ContainsKey ( key );
		}

		void IPropsSaveToHelper.SaveTo ( RegistryPropsWriter writer )
		{
			foreach ( string key in changed )
			{
				writer.Write ( key, values[key] );
			}
			// Cleared after writing, so a second SaveTo writes only what was set since.
			changed.Clear ();
		}
	}

	public static class VideoDefs
	{
		public const string AllVideoFormatsFileDialogFilter = "Video files|*.avi;*.mp4;*.mkv;*.mov;*.wmv;*.flv;*.mpg;*.mpeg;*.webm;*.3gp|All files|*.*";

		private static readonly string[] taggableExtensions = { ".mp3", ".mp4", ".m4a", ".m4v", ".mov", ".mkv", ".ogg", ".flac", ".wma", ".wmv" };

		public static bool IsTaggableFormat ( string fileName )
		{
			// Compared by lowercased extension: song.MP3 counts, and a name without an extension
			// does not.
			return Array.IndexOf ( taggableExtensions, Path.GetExtension ( fileName ).ToLowerInvariant () ) >= 0;
		}
	}

	public static class iTunesHelper
	{
		public static bool IsITtunesInstalled
		{
			get
			{
				using ( RegistryKey key = Registry.LocalMachine.OpenSubKey ( "SOFTWARE\\Apple Computer, Inc.\\iTunes" ) )
				{
					// True when the iTunes key exists under HKEY_LOCAL_MACHINE; no program files
					// are checked.
					return key != null;
				}
			}
		}
	}
}
