/*
 * Checks the window after a clean start: the shipped categories, the Video presets with the first
 * one selected, the title, the profile folder as the default output folder, and the list's
 * background image after a layout adjustment.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.Controls;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Utils;
using Xunit;

namespace FreeVideoToApp.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartListsShippedCategoriesAndTheSelectedCategorysPresets ()
		{
			using ( Main main = TestUtil.NewMain () )
			{
				ComboBox categories = TestUtil.Get<ComboBox> ( main, "categoryCombo" );
				PresetComboBox presets = TestUtil.Get<PresetComboBox> ( main, "presetCombo" );
				Assert.Equal ( new[] { "Video", "Audio" }, categories.Items.Cast<string> () );
				Assert.Equal ( "Video", categories.SelectedItem );
				Assert.Equal ( new[] { "MP4 H.264 640x360", "MP4 H.264 1280x720" },
					presets.Items.Cast<CustomListItem<CustomListItemRow>> ().Select ( item => ( (Preset)item.Object ).Name ) );
				Assert.Equal ( 0, presets.SelectedIndex );
				Assert.StartsWith ( "FreeVideoToApp ", main.Text );
				Assert.Equal ( TestUtil.ProfileDir, TestUtil.Get<TextBox> ( main, "outputFolderBox" ).Text );

				// a switch of the system theme draws the list's background anew
				main.BackgroundImage = new Bitmap ( 640, 430 );
				// Adjust is called with the current theme flag and true, as on a theme switch. It
				// must give the list a background image, drawn from the form's image set above.
				TestUtil.Call ( TestUtil.Get<object> ( main, "layoutAdjuster" ), "Adjust", TestUtil.Get<bool> ( main, "isThemeInactive" ), true );
				Assert.NotNull ( TestUtil.Get<ListView> ( main, "fileListView" ).BackgroundImage );
			}
		}
	}
}
