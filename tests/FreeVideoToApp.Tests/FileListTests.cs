/*
 * Covers Main's file list: adding a file and the probed data its row carries, refusals by kind,
 * and drops onto the list and onto the state line over it. It also covers stopping the preview
 * when its row is removed, reordering, clearing and loading a list file. A row's Name is its full
 * source path and its Tag holds the ConversionItem, so Names gives the list order as paths. Each
 * test starts from NewMain with settings and user presets wiped.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFx.LocalizableForm;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.Utils;
using Xunit;

namespace FreeVideoToApp.Tests
{
	public class FileListTests
	{
		private static readonly string clipA = TestUtil.MakeVideo ( "a.mp4" );
		private static readonly string clipB = TestUtil.MakeVideo ( "b.mp4" );
		private static readonly string clipC = TestUtil.MakeVideo ( "c.mp4" );

		/// <summary>
		/// Row names are full source paths, so this returns the list order as paths.
		/// </summary>
		private static string[] Names ( ListView list )
		{
			return list.Items.Cast<ListViewItem> ().Select ( item => item.Name ).ToArray ();
		}

		[Fact]
		public void AddedClipShowsItsDurationAndCarriesItsTracks ()
		{
			using ( Main main = TestUtil.NewMain () )
			{
				ListView list = TestUtil.AddFiles ( main, clipA );
				ListViewItem row = list.Items[0];
				ConversionItem item = (ConversionItem)row.Tag;
				ConversionInfo info = (ConversionInfo)item.Info;
				Assert.Equal ( clipA, row.Name );
				// The second column shows the duration, and the 2 s clip reads "00:00:02".
				Assert.Equal ( "00:00:02", row.SubItems[1].Text );
				Assert.Single ( ( (TrackSet)item.TrackSet ).Tracks );
				Assert.Equal ( 0, info.SelectedVideoTrackId );
				// 25 fps to three decimals matches rate=25 in MakeVideo.
				Assert.Equal ( 25, info.OriginalFrameRate, 3 );
			}
		}

		[Fact]
		public void ListedAndUnreadableFilesAreRefusedWithTheirKind ()
		{
			// A text file with an .mp4 extension passes any extension check but cannot be opened
			// as media.
			string fake = Path.Combine ( Path.GetDirectoryName ( clipA ), "text.mp4" );
			File.WriteAllText ( fake, "not a video" );
			using ( Main main = TestUtil.NewMain () )
			{
				ListView list = TestUtil.AddFiles ( main, clipA );
				// Adding the same path again is refused with AlreadyExist.
				Assert.Equal ( FileAdditionException.ErrorTypeEnum.AlreadyExist,
					Assert.Throws<FileAdditionException> ( () => main.AddFileToList ( clipA ) ).ErrorType );
				Assert.Equal ( FileAdditionException.ErrorTypeEnum.CannotOpen,
					Assert.Throws<FileAdditionException> ( () => main.AddFileToList ( fake ) ).ErrorType );
				// Neither refusal added a row.
				Assert.Single ( list.Items );
			}
		}

		[Fact]
		public void DroppedFilesAreAddedWhenTheFilterHoldsTheirExtension ()
		{
			// The text file, the extensionless copy of a real clip and the folder are the entries
			// the filter must keep out.
			string text = Path.Combine ( Path.GetDirectoryName ( clipB ), "notes.txt" );
			File.WriteAllText ( text, "notes" );
			string noExtension = Path.Combine ( Path.GetDirectoryName ( clipB ), "clip" );
			File.Copy ( clipA, noExtension, true );
			using ( Main main = TestUtil.NewMain () )
			{
				// dropped on the state line, which lies over the empty list
				Label line = TestUtil.Get<Label> ( main, "FileListState" );
				// The drop carries a video, a text file, an extensionless clip and a folder, in
				// that order.
				DragEventArgs drop = new DragEventArgs ( new DataObject ( DataFormats.FileDrop, new[] { clipB, text, noExtension, Path.GetDirectoryName ( clipB ) } ), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None );
				Assert.True ( line.AllowDrop );
				// OnDragEnter has to offer Copy, or the drop would not be accepted.
				TestUtil.Call ( line, "OnDragEnter", drop );
				Assert.Equal ( DragDropEffects.Copy, drop.Effect );
				TestUtil.Call ( line, "OnDragDrop", drop );
				ListView list = TestUtil.Get<ListView> ( main, "fileListView" );
				// Only clipB gets through; the .txt file, the extensionless clip and the folder
				// are all left out.
				Assert.Equal ( new[] { clipB }, Names ( list ) );

				// a listed file in a drop doesn't keep the rest out
				TestUtil.Call ( list, "OnDragDrop", new DragEventArgs ( new DataObject ( DataFormats.FileDrop, new[] { clipB, clipC } ), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None ) );
				// clipB is already listed, yet clipC from the same drop is still appended after
				// it.
				Assert.Equal ( new[] { clipB, clipC }, Names ( list ) );
			}
		}

		[Fact]
		public void RemovingThePreviewedRowStopsThePreviewFirst ()
		{
			using ( Main main = TestUtil.NewMain () )
			{
				ListView list = TestUtil.AddFiles ( main, clipA, clipB );
				AudioPlayer player = TestUtil.Get<AudioPlayer> ( main, "audioPlayer" );
				ToolStripMenuItem play = TestUtil.Get<ToolStripMenuItem> ( main, "playMenuItem" );
				// Row 0 is selected before Play so the preview opens clipA.
				TestUtil.Select ( list, 0 );
				TestUtil.Call ( main, "OnPlayMenuItemClick", play, EventArgs.Empty );
				Assert.Equal ( clipA, player.FileName );
				Assert.Equal ( "Stop", play.Text );

				// Removing the row being previewed closes the player and turns the menu text back
				// to Play.
				TestUtil.Call ( main, "RemoveSelectedFiles", main, EventArgs.Empty );
				Assert.Equal ( new[] { clipB }, Names ( list ) );
				Assert.False ( player.IsOpen );
				Assert.Equal ( "Play", play.Text );
			}
		}

		[Fact]
		public void MoveUpMoveDownAndClearReorderAndEmptyTheList ()
		{
			using ( Main main = TestUtil.NewMain () )
			{
				ListView list = TestUtil.AddFiles ( main, clipA, clipB, clipC );
				// Row 2 (clipC) moves up one place and swaps with clipB.
				TestUtil.Select ( list, 2 );
				TestUtil.Call ( main, "MoveSelectedFilesUp", main, EventArgs.Empty );
				Assert.Equal ( new[] { clipA, clipC, clipB }, Names ( list ) );
				// The Tag travels with its row, so the item and the row stay paired.
				Assert.Equal ( clipC, ( (ConversionItem)list.Items[1].Tag ).FileName );

				TestUtil.Select ( list, 0 );
				// Row 0 is clipA; moving it down gives C, A, B, and the selection follows it to
				// row 1.
				TestUtil.Call ( main, "MoveSelectedFilesDown", main, EventArgs.Empty );
				Assert.Equal ( new[] { clipC, clipA, clipB }, Names ( list ) );
				Assert.Equal ( clipA, ( (ConversionItem)list.Items[1].Tag ).FileName );
				Assert.True ( list.Items[1].Selected );

				TestUtil.Call ( main, "ResetListView", main, EventArgs.Empty );
				Assert.Empty ( list.Items );

				// Move down with nothing selected leaves the list laying out its new rows
				TestUtil.Call ( main, "MoveSelectedFilesDown", main, EventArgs.Empty );
				TestUtil.AddFiles ( main, clipA );
				Assert.NotEqual ( 0, list.Items[0].Bounds.Height );
			}
		}

		[Fact]
		public void ALoadedListReplacesTheRowsWithItsReadableFilesInOrder ()
		{
			// The list file names clipC, a missing path and clipB, in that order.
			string listFile = Path.Combine ( Path.GetDirectoryName ( clipA ), "list.txt" );
			string missing = Path.Combine ( Path.GetDirectoryName ( clipA ), "missing.mp4" );
			File.WriteAllLines ( listFile, new[] { clipC, missing, clipB } );
			using ( Main main = TestUtil.NewMain () )
			{
				// clipA is listed first so the test can show the load replaces existing rows
				// rather than appending.
				ListView list = TestUtil.AddFiles ( main, clipA );
				string message = null;
				// Both handlers are registered before the call because the open dialog is modal.
				// Their timer fires inside that dialog's loop, and LoadPlaylistFromFile returns
				// only after the dialog and the message box close.
				TestUtil.WhenShown ( form => form.GetType ().Name == "DialogForm", dialog =>
				{
					// The one combo box that is not a drop-down list is the dialog's file-name
					// box.
					dialog.Controls.OfType<ComboBox> ().Single ( box => box.DropDownStyle != ComboBoxStyle.DropDownList ).Text = listFile;
					dialog.Controls.OfType<Button> ().Single ( button => button.Text == "Open" ).PerformClick ();
				} );
				// Mono's message box keeps its text in msgbox_text
				TestUtil.WhenShown ( form => form.GetType ().Name == "MessageBoxForm", box =>
				{
					message = TestUtil.Get<string> ( box, "msgbox_text" );
					box.Controls.OfType<Button> ().Single ().PerformClick ();
				} );
				TestUtil.Call ( main, "LoadPlaylistFromFile", main, EventArgs.Empty );
				// clipA is gone, the missing file is skipped, and the readable files keep their
				// order.
				Assert.Equal ( new[] { clipC, clipB }, Names ( list ) );
				// The message box names the file that could not be added.
				Assert.Contains ( "missing.mp4", message );
			}
		}
	}
}
