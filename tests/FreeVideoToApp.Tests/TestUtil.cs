using System;
using System.ComponentModel;
using DVDVideoSoft.DialogForms;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior ( DisableTestParallelization = true )]

namespace FreeVideoToApp.Tests
{
	/// <summary>Starts Main as the entry point does, reaches its parts, and makes clips with ffmpeg.</summary>
	internal static class TestUtil
	{
		public static readonly string ProfileDir = Path.Combine ( Environment.GetFolderPath ( Environment.SpecialFolder.Personal ), "FreeVideoToApp" );

		/// <summary>A new Main on a clean start: no saved settings and no user presets.</summary>
		public static Main NewMain ()
		{
			Registry.CurrentUser.DeleteSubKeyTree ( "Software\\FreeVideoToApp", false );
			File.Delete ( Path.Combine ( ProfileDir, "presets.xml" ) );
			return StartMain ();
		}

		/// <summary>A new Main that keeps what earlier windows saved.</summary>
		public static Main StartMain ()
		{
			SynchronizationContext.SetSynchronizationContext ( new WindowsFormsSynchronizationContext () );
			Main main = new Main ();
			main.Show ();
			Application.DoEvents ();
			return main;
		}

		public static T Get<T> ( object target, string name )
		{
			for ( Type type = target.GetType (); type != null; type = type.BaseType )
			{
				FieldInfo field = type.GetField ( name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
				if ( field != null )
				{
					return (T)field.GetValue ( target );
				}
				PropertyInfo property = type.GetProperty ( name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
				if ( property != null )
				{
					return (T)property.GetValue ( target );
				}
			}
			throw new MissingMemberException ( name );
		}

		public static object Call ( object target, string name, params object[] args )
		{
			MethodInfo method = target.GetType ().GetMethod ( name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public );
			try
			{
				return method.Invoke ( target, args );
			}
			catch ( TargetInvocationException ex )
			{
				throw ex.InnerException;
			}
		}

		/// <summary>Runs the message loop until done says so, at most timeoutSeconds.</summary>
		public static void PumpUntil ( Func<bool> done, int timeoutSeconds = 60 )
		{
			Stopwatch watch = Stopwatch.StartNew ();
			while ( !done () )
			{
				Assert.True ( watch.Elapsed.TotalSeconds < timeoutSeconds, "timed out" );
				Application.DoEvents ();
				Thread.Sleep ( 20 );
			}
		}

		/// <summary>Acts on the first shown form that fits, once the modal dialog about to open runs its loop.</summary>
		public static void WhenShown ( Func<Form, bool> fits, Action<Form> act )
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.Cast<Form> ().FirstOrDefault ( f => f.Visible && fits ( f ) );
				if ( form != null )
				{
					timer.Dispose ();
					act ( form );
				}
			};
			timer.Start ();
		}

		public static T Find<T> ( Control parent, string name ) where T : Control
		{
			return (T)parent.Controls.Find ( name, true ).Single ();
		}

		/// <summary>Makes a clip with ffmpeg's lavfi sources in a new folder; returns its path.</summary>
		public static string MakeClip ( string name, string ffmpegArgs )
		{
			string dir = Path.Combine ( Path.GetTempPath (), "fvta-" + Guid.NewGuid ().ToString ( "N" ) );
			Directory.CreateDirectory ( dir );
			string path = Path.Combine ( dir, name );
			RunTool ( "ffmpeg", "-v error -y " + ffmpegArgs + " \"" + path + "\"" );
			return path;
		}

		/// <summary>A 2 s 320x240 clip with one sine audio track.</summary>
		public static string MakeVideo ( string name )
		{
			return MakeClip ( name, "-f lavfi -i testsrc=duration=2:size=320x240:rate=25 -f lavfi -i sine=duration=2 -c:v libx264 -pix_fmt yuv420p -c:a aac -shortest" );
		}

		/// <summary>A new empty folder for outputs, typed into the output folder box.</summary>
		public static string SetOutputFolder ( Main main )
		{
			string dir = Path.Combine ( Path.GetTempPath (), "fvta-out-" + Guid.NewGuid ().ToString ( "N" ) );
			Get<TextBox> ( main, "outputFolderBox" ).Text = dir;
			return dir;
		}

		/// <summary>Clicks Convert and runs the message loop until the conversion has completed.</summary>
		public static FormProgress Convert ( Main main )
		{
			Call ( main, "OnStartConversion", main, EventArgs.Empty );
			BackgroundWorker worker = Get<BackgroundWorker> ( main, "conversionWorker" );
			PumpUntil ( () => !worker.IsBusy, 120 );
			Application.DoEvents ();
			return main.ProgressForm;
		}

		/// <summary>"codec,width,height" of a file's first video stream, or the codec of its first audio one.</summary>
		public static string Probe ( string file, string stream )
		{
			return RunTool ( "ffprobe", "-v error -select_streams " + stream + ":0 -show_entries stream=codec_name,width,height -of csv=p=0 \"" + file + "\"" );
		}

		/// <summary>Adds the files to Main's list as the Add files dialog does.</summary>
		public static ListView AddFiles ( Main main, params string[] files )
		{
			foreach ( string file in files )
			{
				main.AddFileToList ( file );
			}
			return Get<ListView> ( main, "fileListView" );
		}

		/// <summary>Selects the rows as a click on the list does: the list takes the focus.</summary>
		public static void Select ( ListView list, params int[] rows )
		{
			list.Focus ();
			Application.DoEvents ();
			list.SelectedItems.Clear ();
			foreach ( int row in rows )
			{
				list.Items[row].Selected = true;
			}
		}

		public static string RunTool ( string program, string arguments )
		{
			ProcessStartInfo start = new ProcessStartInfo ( program, arguments ) { UseShellExecute = false, RedirectStandardOutput = true };
			using ( Process process = Process.Start ( start ) )
			{
				string output = process.StandardOutput.ReadToEnd ();
				process.WaitForExit ();
				Assert.Equal ( 0, process.ExitCode );
				return output.Trim ();
			}
		}
	}
}
