/*
 * Tests the preset combo and the preset editor. It covers switching categories, the chosen
 * category and preset coming back after a restart, a preset added in the editor being saved to
 * presets.xml in the profile folder and selected, and Cancel discarding edits. Each combo item
 * wraps a Preset in its Object.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.Controls;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Utils;
using Xunit;

namespace FreeVideoToApp.Tests
{
	public class PresetTests
	{
		private static string[] PresetNames ( Main main )
		{
			return TestUtil.Get<PresetComboBox> ( main, "presetCombo" ).Items.Cast<CustomListItem<CustomListItemRow>> ().Select ( item => ( (Preset)item.Object ).Name ).ToArray ();
		}

		[Fact]
		public void ACategorySwitchListsItsPresetsAndTheChoiceComesBackAfterARestart ()
		{
			// This Main is not in a using block because it is closed and disposed midway and the
			// variable is reused.
			Main main = TestUtil.NewMain ();
			ComboBox categories = TestUtil.Get<ComboBox> ( main, "categoryCombo" );
			// Index 1 is the Audio category, which holds only "MP3 audio".
			categories.SelectedIndex = 1;
			Assert.Equal ( new[] { "MP3 audio" }, PresetNames ( main ) );
			categories.SelectedIndex = 0;
			// Back on Video, the second preset is chosen so that a non-default index has to
			// survive the restart.
			TestUtil.Get<ComboBox> ( main, "presetCombo" ).SelectedIndex = 1;
			// Close runs before Dispose so the window goes through its closing path, where the
			// choice is stored for StartMain to read.
			main.Close ();
			main.Dispose ();

			using ( main = TestUtil.StartMain () )
			{
				Assert.Equal ( 0, TestUtil.Get<ComboBox> ( main, "categoryCombo" ).SelectedIndex );
				Assert.Equal ( 1, TestUtil.Get<ComboBox> ( main, "presetCombo" ).SelectedIndex );
			}
		}

		/// <summary>Types into a number box as a user does: select all, then one character message (WM_CHAR) a key.</summary>
		private static void Type ( NumericUpDown box, string text )
		{
			// A NumericUpDown edits through an inner TextBox, so the keys go to that box.
			TextBox textBox = box.Controls.OfType<TextBox> ().Single ();
			textBox.Focus ();
			// Selecting all makes the first typed character replace the old value.
			textBox.SelectAll ();
			foreach ( char key in text )
			{
				// Each character is posted straight to WndProc, so the box handles it as keyboard
				// input without a real keyboard.
				TestUtil.Call ( textBox, "WndProc", Message.Create ( textBox.Handle, 0x0102, (IntPtr)key, IntPtr.Zero ) );
			}
		}

		[Fact]
		public void AnAddedPresetIsSavedAndSelectedOnOk ()
		{
			using ( Main main = TestUtil.NewMain () )
			{
				// Audio: Add copies "MP3 audio", whose sizes are 0x0
				TestUtil.Get<ComboBox> ( main, "categoryCombo" ).SelectedIndex = 1;
				TestUtil.WhenShown ( form => form is PresetEditorForm, editor =>
				{
					TestUtil.Find<Button> ( editor, "addButton" ).PerformClick ();
					TestUtil.Find<TextBox> ( editor, "nameBox" ).Text = "Small";
					TestUtil.Find<ComboBox> ( editor, "categoryBox" ).Text = "Phone";
					// 320 and 240 replace the 0x0 size copied from the MP3 preset.
					Type ( TestUtil.Find<NumericUpDown> ( editor, "widthBox" ), "320" );
					Type ( TestUtil.Find<NumericUpDown> ( editor, "heightBox" ), "240" );
					// a click on OK takes the focus first
					TestUtil.Find<Button> ( editor, "okButton" ).Focus ();
					TestUtil.Find<Button> ( editor, "okButton" ).PerformClick ();
				} );
				// EditPresets opens the editor modally; the timer set above drives it.
				TestUtil.Call ( main, "EditPresets", main, EventArgs.Empty );

				// The new category shows up in Main's category combo.
				Assert.Contains ( "Phone", TestUtil.Get<ComboBox> ( main, "categoryCombo" ).Items.Cast<string> () );
				Preset selected = (Preset)TestUtil.Call ( main, "GetSelectedPreset" );
				Assert.Equal ( "Small", selected.Name );
				Assert.Equal ( "Phone", selected.Category );
				string userFile = Path.Combine ( TestUtil.ProfileDir, "presets.xml" );
				Preset saved = PresetCollection.Load ( userFile, null ).Presets.Single ( p => p.Name == "Small" );
				// The saved preset keeps the copied preset's extension and codec along with the
				// typed category and size.
				Assert.Equal ( new object[] { "Phone", ".mp3", "libmp3lame", 320, 240 }, new object[] { saved.Category, saved.Extension, saved.Codec, saved.VideoWidth, saved.VideoHeight } );
			}
		}

		[Fact]
		public void CancelLeavesTheCollectionAlone ()
		{
			using ( Main main = TestUtil.NewMain () )
			{
				TestUtil.WhenShown ( form => form is PresetEditorForm, editor =>
				{
					TestUtil.Find<Button> ( editor, "addButton" ).PerformClick ();
					// One Delete removes the added preset and the second removes another. Cancel
					// must then undo both.
					TestUtil.Find<Button> ( editor, "deleteButton" ).PerformClick ();
					TestUtil.Find<Button> ( editor, "deleteButton" ).PerformClick ();
					TestUtil.Find<Button> ( editor, "cancelButton" ).PerformClick ();
				} );
				TestUtil.Call ( main, "EditPresets", main, EventArgs.Empty );

				// Three is the shipped total: two Video presets and one Audio.
				Assert.Equal ( 3, TestUtil.Get<PresetCollection> ( main, "presetCollection" ).Presets.Count );
				Assert.Equal ( new[] { "MP4 H.264 640x360", "MP4 H.264 1280x720" }, PresetNames ( main ) );
				// No presets.xml in the profile folder shows that nothing was written after
				// Cancel.
				Assert.False ( File.Exists ( Path.Combine ( TestUtil.ProfileDir, "presets.xml" ) ) );
			}
		}
	}
}
