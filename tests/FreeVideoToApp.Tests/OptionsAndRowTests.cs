/*
 * Checks options and per-row choices that reach the output: the saved shutdown option, the naming
 * format, tags typed in the conversion dialog, the chosen audio track, and the Play/Stop toggle.
 * Modal dialogs are driven through TestUtil.WhenShown, whose timer is set up before the call that
 * opens them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Utils;
using Xunit;

namespace FreeVideoToApp.Tests
{
	public class OptionsAndRowTests
	{
		private static readonly string clip = TestUtil.MakeVideo ( "clip.mp4" );

		[Fact]
		public void ShutdownOptionIsKeptAndAConversionWithItCompletes ()
		{
			using ( Main main = TestUtil.NewMain () )
			{
				TestUtil.WhenShown ( form => form is OptionsForm, options =>
				{
					TestUtil.Find<CheckBox> ( options, "shutdownBox" ).Checked = true;
					TestUtil.Find<Button> ( options, "okButton" ).PerformClick ();
				} );
				// EditOptions shows the options form modally; the timer ticks the box and clicks
				// OK inside it.
				TestUtil.Call ( main, "EditOptions", main, EventArgs.Empty );
			}
			using ( Main main = TestUtil.StartMain () )
			{
				// StartMain keeps the registry, so the option saved on OK reads back as 1 rather
				// than the default 0.
				Assert.Equal ( 1, TestUtil.Get<PropsProvider> ( main, "optionProps" ).Get ( OptionsForm.ConvertShutdown_PN, 0 ) );
				TestUtil.AddFiles ( main, clip );
				string outDir = TestUtil.SetOutputFolder ( main );
				FormProgress progress = TestUtil.Convert ( main );
				Assert.True ( File.Exists ( Path.Combine ( outDir, "clip.mp4" ) ) );
				// With the option on, the run ends with the progress form hidden and not in its
				// Completed view.
				Assert.False ( progress.Visible );
				Assert.NotEqual ( ProgressDisplayMode.Completed, progress.DisplayMode );
			}
		}

		[Fact]
		public void TheNamingFormatNamesTheOutputs ()
		{
			using ( Main main = TestUtil.NewMain () )
			{
				TestUtil.AddFiles ( main, clip );
				// The naming dialog is matched by having a direct child named formatBox.
				TestUtil.WhenShown ( form => form.Controls.Find ( "formatBox", false ).Length == 1, dialog =>
				{
					TestUtil.Find<TextBox> ( dialog, "formatBox" ).Text = "%FileName%-small";
					// The preview fills %FileName% with "video" rather than with a listed clip's
					// name.
					Assert.Equal ( "video-small.mp4", TestUtil.Find<Label> ( dialog, "previewLabel" ).Text );
					TestUtil.Find<Button> ( dialog, "okButton" ).PerformClick ();
				} );
				TestUtil.Call ( main, "EditNamingFormat", main, EventArgs.Empty );
				string outDir = TestUtil.SetOutputFolder ( main );
				TestUtil.Convert ( main );
				// In the real output %FileName% becomes the source name, so clip.mp4 yields
				// clip-small.mp4.
				Assert.True ( File.Exists ( Path.Combine ( outDir, "clip-small.mp4" ) ) );
			}
		}

		[Fact]
		public void TypedTagsAreWrittenIntoTheOutput ()
		{
			using ( Main main = TestUtil.NewMain () )
			{
				// Row 0 is selected before the dialog opens, and the first grid row is the one
				// edited.
				TestUtil.Select ( TestUtil.AddFiles ( main, clip ), 0 );
				TestUtil.WhenShown ( form => form is ConversionDialog, dialog =>
				{
					DataGridView grid = TestUtil.Find<DataGridView> ( dialog, "grid" );
					grid.Rows[0].Cells["Title"].Value = "My title";
					grid.Rows[0].Cells["Artist"].Value = "Me";
					TestUtil.Find<Button> ( dialog, "okButton" ).PerformClick ();
				} );
				TestUtil.Call ( main, "ShowConversionDialog", main, EventArgs.Empty );
				string outDir = TestUtil.SetOutputFolder ( main );
				TestUtil.Convert ( main );
				// ffprobe prints each tag value on its own line; joining the lines with "|" gives
				// "My title|Me".
				Assert.Equal ( "My title|Me", TestUtil.RunTool ( "ffprobe", "-v error -show_entries format_tags=title,artist -of default=nw=1:nk=1 \"" + Path.Combine ( outDir, "clip.mp4" ) + "\"" ).Replace ( "\n", "|" ) );
			}
		}

		[Fact]
		public void TheChosenAudioTrackIsTheOneConverted ()
		{
			// The first audio track is the mono sine; the second is forced to stereo by aformat,
			// so the channel count tells them apart.
			string twoTracks = TestUtil.MakeClip ( "two.mp4", "-f lavfi -i testsrc=duration=1:size=320x240 -f lavfi -i sine=duration=1 -f lavfi -i sine=duration=1,aformat=channel_layouts=stereo"
				+ " -map 0 -map 1 -map 2 -c:v libx264 -pix_fmt yuv420p -c:a aac -shortest" );
			using ( Main main = TestUtil.NewMain () )
			{
				TestUtil.Select ( TestUtil.AddFiles ( main, twoTracks ), 0 );
				// UpdateSelectionInfo fills the audio track submenu from the selected row.
				TestUtil.Call ( main, "UpdateSelectionInfo" );
				ToolStripMenuItem[] tracks = TestUtil.Get<ToolStripMenuItem> ( main, "audioTrackMenuItem" ).DropDownItems.Cast<ToolStripMenuItem> ().ToArray ();
				// The first track is checked by default.
				Assert.Equal ( new[] { true, false }, tracks.Select ( item => item.Checked ) );
				tracks[1].PerformClick ();
				string outDir = TestUtil.SetOutputFolder ( main );
				TestUtil.Convert ( main );
				// "aac,2" shows that the stereo second track was converted, not the mono first
				// one.
				Assert.Equal ( "aac,2", TestUtil.RunTool ( "ffprobe", "-v error -select_streams a -show_entries stream=codec_name,channels -of csv=p=0 \"" + Path.Combine ( outDir, "two.mp4" ) + "\"" ) );
			}
		}

		[Fact]
		public void PlayTurnsIntoStopAndBackWhenTheClipEnds ()
		{
			using ( Main main = TestUtil.NewMain () )
			{
				TestUtil.Select ( TestUtil.AddFiles ( main, clip ), 0 );
				ToolStripMenuItem play = TestUtil.Get<ToolStripMenuItem> ( main, "playMenuItem" );
				play.PerformClick ();
				Assert.Equal ( "Stop", play.Text );
				// The text goes back to Play on its own once the 2 s clip ends; the wait allows up
				// to 10 s.
				TestUtil.PumpUntil ( () => play.Text == "Play", 10 );
				// One click starts the preview and the next stops it, so the text ends on Play.
				play.PerformClick ();
				play.PerformClick ();
				Assert.Equal ( "Play", play.Text );
			}
		}
	}
}
