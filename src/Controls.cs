using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Utils;

namespace DVDVideoSoft.Controls
{
	/// <summary>The file list: a details list view that may draw a background image.</summary>
	public class FileListView : ListView
	{
		private Bitmap background;
		private bool drawBackgroundImage = true;

		public bool DrawBackgroundImage
		{
			get { return drawBackgroundImage; }
			set
			{
				drawBackgroundImage = value;
				BackgroundImage = value ? background : null;
			}
		}

		public void SetBackground ( Bitmap bitmap )
		{
			background = bitmap;
			DrawBackgroundImage = drawBackgroundImage;
		}

		/// <summary>Repaints the list; with redrawBackground the background image is set again first.</summary>
		public void Refresh ( bool redrawBackground )
		{
			if ( redrawBackground )
			{
				DrawBackgroundImage = drawBackgroundImage;
			}
			Refresh ();
		}
	}

	/// <summary>The preset combo: one item a preset.</summary>
	public class PresetComboBox : ComboBox
	{
		public PresetComboBox ()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
		}

		public int PreciseHeight
		{
			get { return ItemHeight; }
			set { ItemHeight = value; }
		}

		public void SetItems ( List<CustomListItem<CustomListItemRow>> items )
		{
			BeginUpdate ();
			Items.Clear ();
			Items.AddRange ( items.ToArray () );
			EndUpdate ();
		}

		public int IndexOf ( Preset preset )
		{
			for ( int i = 0; i < Items.Count; i++ )
			{
				if ( ( (CustomListItem<CustomListItemRow>)Items[i] ).Object == preset )
				{
					return i;
				}
			}
			return -1;
		}

		public void OnSystemThemeChanged ( bool visualStylesEnabled )
		{
			FlatStyle = visualStylesEnabled ? FlatStyle.Standard : FlatStyle.Flat;
		}
	}

	/// <summary>The button that holds the naming format of the outputs and the extension it is shown with.</summary>
	public class NamingFormatButton : Button
	{
		public string Extension = "";

		public FileNameProvider NameProvider;

		public string NamingFormat
		{
			get { return NameProvider.NamingFormat; }
			set { NameProvider.NamingFormat = value; }
		}
	}

	/// <summary>The state line over the file list.</summary>
	public class ListStateLabel : Label
	{
		public ListView List;

		/// <summary>Shows the line only while the list is empty.</summary>
		public new void Refresh ()
		{
			Visible = List.Items.Count == 0;
		}
	}

	public static class GuiLib
	{
		public static List<CustomListItem<CustomListItemRow>> CreateCustomItemsList ( List<Preset> presets )
		{
			List<CustomListItem<CustomListItemRow>> items = new List<CustomListItem<CustomListItemRow>> ();
			foreach ( Preset preset in presets )
			{
				CustomListItem<CustomListItemRow> item = new CustomListItem<CustomListItemRow> ();
				item.Object = preset;
				item.Rows.Add ( new CustomListItemRow ( preset.Name ) );
				items.Add ( item );
			}
			return items;
		}
	}
}
