/*
 * Exercises the conversion path end to end. Each test starts a fresh Main, adds clips made with
 * ffmpeg and points the output box at a new temp folder. It then runs the conversion through
 * TestUtil.Convert, which pumps the message loop until the background worker is idle. Outputs are
 * checked with ffprobe, and Main's private state (isConversionRunning, conversionErrors,
 * conversionWorker) is read by reflection. The cases cover a plain two-row run, a source deleted
 * after it was listed, a cancel mid-run, a typed output folder and clashing output names.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using Xunit;

namespace FreeVideoToApp.Tests
{
	public class ConversionTests
	{
		/// <summary>
		/// Each clip is made once for the class, in its own temp folder: 2 s of 320x240 video at 25
		/// fps with one sine audio track.
		/// </summary>
		private static readonly string clipA = TestUtil.MakeVideo ( "a.mp4" );
		private static readonly string clipB = TestUtil.MakeVideo ( "b.mp4" );

		[Fact]
		public void ConvertingTwoRowsWritesThePresetsFormatAndSizeIntoTheOutputFolder ()
		{
			using ( Main main = TestUtil.NewMain () )
			{
				TestUtil.AddFiles ( main, clipA, clipB );
				string outDir = TestUtil.SetOutputFolder ( main );
				// Convert returns only after the worker has stopped and pending messages have run,
				// so the asserts below see the finished run.
				FormProgress progress = TestUtil.Convert ( main );

				// The source is 320x240, so "h264,640,360" shows that the first preset selected at
				// start resized the video. The output keeps the source name a.mp4 because the
				// output folder started empty.
				Assert.Equal ( "h264,640,360", TestUtil.Probe ( Path.Combine ( outDir, "a.mp4" ), "v" ) );
				Assert.Equal ( "h264,640,360", TestUtil.Probe ( Path.Combine ( outDir, "b.mp4" ), "v" ) );
				Assert.Equal ( ProgressDisplayMode.Completed, progress.DisplayMode );
				// The success message is expected in the progress lines behind a "[v] " prefix.
				Assert.Contains ( "[v] " + CommonData.ConversionCompleteSuccessful, progress.Lines );
				Assert.False ( TestUtil.Get<bool> ( main, "isConversionRunning" ) );
				progress.HideAndClear ();
			}
		}

		[Fact]
		public void ARowWhoseSourceVanishedIsReportedWhileTheOtherConverts ()
		{
			// The copy sits beside clipA under its own name, so it can be listed while it exists
			// and deleted afterwards.
			string vanished = Path.Combine ( Path.GetDirectoryName ( clipA ), "vanished.mp4" );
			File.Copy ( clipA, vanished, true );
			using ( Main main = TestUtil.NewMain () )
			{
				TestUtil.AddFiles ( main, vanished, clipB );
				string outDir = TestUtil.SetOutputFolder ( main );
				// The file is deleted after the row was added and probed, so it goes missing only
				// when the conversion reaches it.
				File.Delete ( vanished );
				FormProgress progress = TestUtil.Convert ( main );

				// ErrorInfos is indexed by row: slot 0 holds the error for the vanished file and
				// slot 1 stays null because clipB converted.
				BasicErrorInfo[] errors = TestUtil.Get<ConversionErrors> ( main, "conversionErrors" ).ErrorInfos;
				Assert.Equal ( vanished, errors[0].FileName );
				Assert.Null ( errors[1] );
				Assert.True ( File.Exists ( Path.Combine ( outDir, "b.mp4" ) ) );
				Assert.False ( File.Exists ( Path.Combine ( outDir, "vanished.mp4" ) ) );
				Assert.Contains ( CommonData.SomeFilesWereNotProcessed, progress.Lines );
				// The per-file line starts with the file name and ": " before the reason.
				Assert.Contains ( progress.Lines, line => line.StartsWith ( "vanished.mp4: " ) );
				progress.HideAndClear ();
			}
		}

		[Fact]
		public void CancelEndsFfmpegAndTheRunCompletesAsCancelled ()
		{
			// 30 s at 25 fps is 750 frames, long enough for the run to still be going when Cancel
			// is clicked.
			string longClip = TestUtil.MakeClip ( "long.mp4", "-f lavfi -i testsrc=duration=30:size=640x360:rate=25 -c:v libx264 -preset ultrafast -pix_fmt yuv420p" );
			using ( Main main = TestUtil.NewMain () )
			{
				TestUtil.AddFiles ( main, longClip );
				string outDir = TestUtil.SetOutputFolder ( main );
				TestUtil.Get<ComboBox> ( main, "presetCombo" ).SelectedIndex = 1;
				// The run is started directly rather than through TestUtil.Convert, which would
				// block until it ended and leave nothing to cancel.
				TestUtil.Call ( main, "OnStartConversion", main, EventArgs.Empty );
				FormProgress progress = main.ProgressForm;
				// Waiting until the progress is above zero means the conversion has begun before
				// Cancel is pressed.
				TestUtil.PumpUntil ( () => progress.Progress > 0 );
				progress.Controls.OfType<Button> ().Single ( button => button.Text == "Cancel" ).PerformClick ();
				// The worker still winds down after Cancel. The extra DoEvents lets its completion
				// handling run before the asserts.
				TestUtil.PumpUntil ( () => !TestUtil.Get<System.ComponentModel.BackgroundWorker> ( main, "conversionWorker" ).IsBusy );
				Application.DoEvents ();

				Assert.False ( progress.Visible );
				Assert.Null ( TestUtil.Get<ConversionErrors> ( main, "conversionErrors" ).ErrorInfos[0] );
				// A cancelled run leaves no output file under the source's name.
				Assert.False ( File.Exists ( Path.Combine ( outDir, "long.mp4" ) ) );
			}
		}

		[Fact]
		public void ATypedOutputFolderIsCreatedAndKeptAndARelativeOneGoesBack ()
		{
			// The Guid makes a folder that does not exist yet, so the test sees it being created.
			string typed = Path.Combine ( Path.GetTempPath (), "fvta-typed-" + Guid.NewGuid ().ToString ( "N" ) );
			using ( Main main = TestUtil.NewMain () )
			{
				TextBox box = TestUtil.Get<TextBox> ( main, "outputFolderBox" );
				box.Text = typed;
				// A key press followed by ApplyOutputFolder acts as a user typing into the box and
				// leaving it.
				TestUtil.Call ( main, "OnOutputFolderKeyDown", box, new KeyEventArgs ( Keys.A ) );
				TestUtil.Call ( main, "ApplyOutputFolder", box, EventArgs.Empty );
				Assert.True ( Directory.Exists ( typed ) );

				// A relative path is refused. The box goes back to the last accepted folder, and
				// nothing named "relative" is created in the working directory.
				box.Text = "relative";
				TestUtil.Call ( main, "OnOutputFolderKeyDown", box, new KeyEventArgs ( Keys.A ) );
				TestUtil.Call ( main, "ApplyOutputFolder", box, EventArgs.Empty );
				Assert.Equal ( typed, box.Text );
				Assert.False ( Directory.Exists ( "relative" ) );
			}
			// StartMain keeps the saved settings, so the accepted folder must come back in a new
			// window.
			using ( Main main = TestUtil.StartMain () )
			{
				Assert.Equal ( typed, TestUtil.Get<TextBox> ( main, "outputFolderBox" ).Text );
			}
		}

		[Fact]
		public void OutputNamesAvoidFilesOnDiskAndEachOther ()
		{
			// Copying clipA into clipB's folder gives a second source that is also named a.mp4.
			string sameName = Path.Combine ( Path.GetDirectoryName ( clipB ), "a.mp4" );
			File.Copy ( clipA, sameName, true );
			using ( Main main = TestUtil.NewMain () )
			{
				// All three sources are named a.mp4: clipA, the copy, and a new clip in yet
				// another folder.
				TestUtil.AddFiles ( main, clipA, sameName, TestUtil.MakeVideo ( "a.mp4" ) );
				string outDir = TestUtil.SetOutputFolder ( main );
				Directory.CreateDirectory ( outDir );
				// CreateConversionItems works out the output names without converting anything.
				var items = (System.Collections.Generic.IList<ConversionItem>)TestUtil.Call ( main, "CreateConversionItems", false );
				// The clash rule, traced: row 1 takes "a"; row 2 finds "a" taken and gets "a (1)";
				// row 3 finds both taken and gets "a (1) (1)". Backslashes become '/' so the name
				// splits correctly where '/' is the separator.
				Assert.Equal ( new[] { "a", "a (1)", "a (1) (1)" }, items.Select ( item => Path.GetFileNameWithoutExtension ( item.OutFileName.Replace ( '\\', '/' ) ) ) );

				// An empty file named a.mp4 in the output folder now holds "a", so the first row
				// moves on to "a (1)".
				File.WriteAllText ( Path.Combine ( outDir, "a.mp4" ), "" );
				items = (System.Collections.Generic.IList<ConversionItem>)TestUtil.Call ( main, "CreateConversionItems", false );
				Assert.Equal ( "a (1)", Path.GetFileNameWithoutExtension ( items[0].OutFileName.Replace ( '\\', '/' ) ) );
				// Each renamed output still keeps the preset's .mp4 extension.
				Assert.All ( items, item => Assert.EndsWith ( ".mp4", item.OutFileName ) );
			}
		}
	}
}
