// Stand-in for the conversion engine behind Main.avConverter: a small replacement that hands the
// media work to Debian's ffprobe (reading files and tags) and ffmpeg (converting).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFx.LocalizableForm;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Utils;

namespace DVDVideoSoft.AVConverter
{
	/// <summary>The formats, codecs and extensions that the converter offers to the preset editor.</summary>
	public class ConverterConfig
	{
		public List<string> SupportedVideoFormats = new List<string> ();
		public List<string> SupportedVideoCodecs = new List<string> ();
		public List<string> VideoExtensions = new List<string> ();
	}

	public class Converter
	{
		/// <summary>The extensions of the files that the converter reads and writes.</summary>
		public static readonly string[] Extensions = { ".mp4", ".avi", ".mkv", ".mov", ".wmv", ".flv", ".mpg", ".mpeg", ".webm", ".3gp", ".m4v", ".mp3", ".wav", ".m4a", ".ogg", ".flac", ".wma" };

		private static ConverterConfig config;
		private readonly FileNameProvider nameProvider;
		private readonly List<Dictionary<string, string>> streams = new List<Dictionary<string, string>> ();
		private Process process;

		public double Duration = -1;
		public int FirstVideoTrackIndex = -1;
		public double OriginalFrameRate;
		public string Extension = "";

		public Converter ( FileNameProvider nameProvider )
		{
			this.nameProvider = nameProvider;
		}

		public void Open ( string path )
		{
			Close ();
			List<Dictionary<string, string>> sections;
			if ( !File.Exists ( path ) || !Probe ( path, out sections ) || sections.Count < 2 )
			{
				throw new FileAdditionException ( "ffprobe cannot read " + path, FileAdditionException.ErrorTypeEnum.CannotOpen );
			}
			foreach ( Dictionary<string, string> section in sections )
			{
				if ( section.ContainsKey ( "codec_type" ) )
				{
					streams.Add ( section );
				}
				else if ( section.ContainsKey ( "duration" ) )
				{
					Duration = ParseDouble ( section["duration"], -1 );
				}
			}
			foreach ( Dictionary<string, string> stream in streams )
			{
				string attachedPicture;
				if ( stream["codec_type"] == "video" && !( stream.TryGetValue ( "DISPOSITION:attached_pic", out attachedPicture ) && attachedPicture == "1" ) )
				{
					FirstVideoTrackIndex = int.Parse ( stream["index"] );
					string[] rate = stream["avg_frame_rate"].Split ( '/' );
					double den = ParseDouble ( rate[rate.Length - 1], 0 );
					OriginalFrameRate = den > 0 ? ParseDouble ( rate[0], 0 ) / den : 0;
					break;
				}
			}
		}

		public TrackSet GetAudioTracks ()
		{
			TrackSet set = new TrackSet ();
			foreach ( Dictionary<string, string> stream in streams )
			{
				if ( stream["codec_type"] == "audio" )
				{
					string language;
					stream.TryGetValue ( "TAG:language", out language );
					set.Tracks.Add ( new TrackSet.BasicTrackInfo { Id = set.Tracks.Count, Name = "Track " + ( set.Tracks.Count + 1 ) + ( String.IsNullOrEmpty ( language ) ? "" : " (" + language + ")" ) } );
				}
			}
			return set;
		}

		public void Close ()
		{
			streams.Clear ();
			Duration = -1;
			FirstVideoTrackIndex = -1;
			OriginalFrameRate = 0;
		}

		/// <summary>The output name of a source file name: the naming format when useFormat, and Extension.</summary>
		public string MakeName ( string name, bool useFormat )
		{
			string baseName = Path.GetFileNameWithoutExtension ( name );
			return ( useFormat ? nameProvider.MakeName ( baseName ) : baseName ) + Extension;
		}

		public static ConverterConfig GetConfig ()
		{
			if ( config == null )
			{
				config = new ConverterConfig ();
				foreach ( string line in Run ( "ffmpeg", "-hide_banner -muxers" ).Split ( '\n' ) )
				{
					string[] parts = line.Trim ().Split ( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
					if ( parts.Length > 1 && parts[0].Contains ( "E" ) && parts[0].Trim ( 'D', 'E', 'd' ).Length == 0 )
					{
						config.SupportedVideoFormats.Add ( parts[1] );
					}
				}
				foreach ( string line in Run ( "ffmpeg", "-hide_banner -encoders" ).Split ( '\n' ) )
				{
					string[] parts = line.Trim ().Split ( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
					if ( parts.Length > 1 && parts[0].Length == 6 && ( parts[0][0] == 'V' || parts[0][0] == 'A' ) && parts[1] != "=" )
					{
						config.SupportedVideoCodecs.Add ( parts[1] );
						if ( parts[0][0] == 'A' )
						{
							audioEncoders.Add ( parts[1] );
						}
					}
				}
				config.VideoExtensions.AddRange ( Extensions );
			}
			return config;
		}

		private static readonly HashSet<string> audioEncoders = new HashSet<string> ();

		/// <summary>
		/// Converts one item to the preset with ffmpeg. Progress is reported in percent; Cancel ends
		/// ffmpeg; a failure or a cancel deletes the partial output and throws with ffmpeg's last words.
		/// Returns the bytes written.
		/// </summary>
		public long Convert ( ConversionItem item, Preset preset, Action<int> progress )
		{
			GetConfig ();
			ConversionInfo info = item.Info as ConversionInfo;
			string outFile = item.OutFileName.Replace ( '\\', Path.DirectorySeparatorChar );
			if ( !File.Exists ( item.FileName ) )
			{
				throw new FileNotFoundException ( "The source file is missing", item.FileName );
			}
			StringBuilder args = new StringBuilder ( "-hide_banner -nostdin -y -nostats -progress pipe:1 -i " + Quote ( item.FileName ) );
			bool audioOnly = audioEncoders.Contains ( preset.Codec );
			if ( audioOnly || info == null || info.SelectedVideoTrackId < 0 )
			{
				args.Append ( " -vn" );
			}
			else
			{
				args.Append ( " -map 0:" + info.SelectedVideoTrackId + " -c:v " + preset.Codec );
				if ( preset.VideoWidth > 0 && preset.VideoHeight > 0 )
				{
					args.Append ( " -vf scale=" + preset.VideoWidth + ":" + preset.VideoHeight );
				}
			}
			if ( info != null && info.SelectedAudioTrackIds.Count > 0 )
			{
				args.Append ( " -map 0:a:" + info.SelectedAudioTrackIds[0] + "?" );
				if ( audioOnly )
				{
					args.Append ( " -c:a " + preset.Codec );
				}
			}
			else
			{
				args.Append ( " -an" );
			}
			if ( info != null && VideoDefs.IsTaggableFormat ( outFile ) )
			{
				AppendTag ( args, "title", info.TagTitle );
				AppendTag ( args, "artist", info.TagArtist );
				AppendTag ( args, "album", info.TagAlbum );
				AppendTag ( args, "genre", info.TagGenreName );
				AppendTag ( args, "date", info.TagYear );
				AppendTag ( args, "track", info.TagTrack );
				AppendTag ( args, "comment", info.TagComment );
			}
			args.Append ( " -f " + preset.Format + " " + Quote ( outFile ) );

			double duration = info != null && info.Duration > 0 ? info.Duration : -1;
			StringBuilder errors = new StringBuilder ();
			lock ( this )
			{
				process = StartProcess ( "ffmpeg", args.ToString () );
			}
			process.ErrorDataReceived += ( s, e ) =>
			{
				if ( e.Data != null )
				{
					errors.AppendLine ( e.Data );
				}
			};
			process.BeginErrorReadLine ();
			string line;
			while ( ( line = process.StandardOutput.ReadLine () ) != null )
			{
				if ( line.StartsWith ( "out_time_us=" ) && duration > 0 )
				{
					double seconds = ParseDouble ( line.Substring ( 12 ), 0 ) / 1000000;
					progress ( (int)Math.Min ( 100, Math.Max ( 0, seconds * 100 / duration ) ) );
				}
			}
			process.WaitForExit ();
			int exitCode = process.ExitCode;
			lock ( this )
			{
				process.Dispose ();
				process = null;
			}
			if ( exitCode != 0 )
			{
				File.Delete ( outFile );
				string[] lines = errors.ToString ().Trim ().Split ( '\n' );
				throw new IOException ( "ffmpeg failed: " + lines[lines.Length - 1].Trim () );
			}
			progress ( 100 );
			return new FileInfo ( outFile ).Length;
		}

		/// <summary>Ends the running ffmpeg, if any.</summary>
		public void Cancel ()
		{
			lock ( this )
			{
				if ( process != null && !process.HasExited )
				{
					process.Kill ();
				}
			}
		}

		public static BasicInfo ReadTags ( string fileName )
		{
			List<Dictionary<string, string>> sections;
			if ( !Probe ( fileName, out sections ) )
			{
				return null;
			}
			Dictionary<string, string> tags = new Dictionary<string, string> ( StringComparer.OrdinalIgnoreCase );
			foreach ( Dictionary<string, string> section in sections )
			{
				foreach ( KeyValuePair<string, string> pair in section )
				{
					if ( pair.Key.StartsWith ( "TAG:" ) && !section.ContainsKey ( "codec_type" ) )
					{
						tags[pair.Key.Substring ( 4 )] = pair.Value;
					}
				}
			}
			string value;
			BasicInfo info = new BasicInfo ();
			info.TagTitle = tags.TryGetValue ( "title", out value ) ? value : null;
			info.TagArtist = tags.TryGetValue ( "artist", out value ) ? value : null;
			info.TagAlbum = tags.TryGetValue ( "album", out value ) ? value : null;
			info.TagGenreName = tags.TryGetValue ( "genre", out value ) ? value : null;
			info.TagYear = tags.TryGetValue ( "date", out value ) ? value : null;
			info.TagTrack = tags.TryGetValue ( "track", out value ) ? value : null;
			info.TagComment = tags.TryGetValue ( "comment", out value ) ? value : null;
			return info;
		}

		public static bool CanRun ( string program )
		{
			try
			{
				Run ( program, "-version" );
				return true;
			}
			catch ( Exception )
			{
				return false;
			}
		}

		/// <summary>ffprobe's sections ([STREAM], [FORMAT]) as key=value maps; false when ffprobe fails.</summary>
		private static bool Probe ( string path, out List<Dictionary<string, string>> sections )
		{
			sections = new List<Dictionary<string, string>> ();
			string output;
			using ( Process probe = StartProcess ( "ffprobe", "-v error -show_format -show_streams " + Quote ( path ) ) )
			{
				output = probe.StandardOutput.ReadToEnd ();
				probe.WaitForExit ();
				if ( probe.ExitCode != 0 )
				{
					return false;
				}
			}
			Dictionary<string, string> section = null;
			foreach ( string raw in output.Split ( '\n' ) )
			{
				string line = raw.TrimEnd ( '\r' );
				if ( line.StartsWith ( "[/" ) )
				{
					section = null;
				}
				else if ( line.StartsWith ( "[" ) )
				{
					section = new Dictionary<string, string> ();
					sections.Add ( section );
				}
				else if ( section != null && line.IndexOf ( '=' ) > 0 )
				{
					section[line.Substring ( 0, line.IndexOf ( '=' ) )] = line.Substring ( line.IndexOf ( '=' ) + 1 );
				}
			}
			return true;
		}

		private static string Run ( string program, string arguments )
		{
			using ( Process p = StartProcess ( program, arguments ) )
			{
				string output = p.StandardOutput.ReadToEnd ();
				p.WaitForExit ();
				return output;
			}
		}

		private static Process StartProcess ( string program, string arguments )
		{
			ProcessStartInfo start = new ProcessStartInfo ( program, arguments );
			start.UseShellExecute = false;
			start.CreateNoWindow = true;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = program == "ffmpeg";
			start.StandardOutputEncoding = Encoding.UTF8;
			return Process.Start ( start );
		}

		private static void AppendTag ( StringBuilder args, string name, string value )
		{
			if ( !String.IsNullOrEmpty ( value ) )
			{
				args.Append ( " -metadata " + Quote ( name + "=" + value ) );
			}
		}

		private static string Quote ( string value )
		{
			return "\"" + value.Replace ( "\\", "\\\\" ).Replace ( "\"", "\\\"" ) + "\"";
		}

		private static double ParseDouble ( string text, double defaultValue )
		{
			double value;
			return double.TryParse ( text, NumberStyles.Float, CultureInfo.InvariantCulture, out value ) ? value : defaultValue;
		}
	}
}
