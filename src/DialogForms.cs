/*
 * Builds the program's dialogs in code, each with fixed pixel bounds. FormProgress is a reusable
 * non-modal window: callers set DisplayMode and Progress and add colored lines while a conversion
 * runs. Once they switch it to Completed, its button hides and clears it instead of raising
 * CancelRequested. OptionsForm and ConversionDialog are modal and follow one pattern: ShowModal
 * loads values into the controls, shows the dialog, and copies the edited values back only when OK
 * is pressed. LabelMaskHelper builds a short-lived dialog that edits a naming format with a live
 * preview of one output name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Controls;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;

namespace DVDVideoSoft.DialogForms
{
	public enum ProgressDisplayMode
	{
		ProgressSimple,
		ProgressDetailed,
		Completed
	}

	public enum ProgressColorKind
	{
		Current,
		Success,
		Error
	}

	public class ProcessingString
	{
		public enum StringKind
		{
			Success
		}

		public StringKind Kind;

		public ProcessingString ( StringKind kind )
		{
			Kind = kind;
		}
	}

	/// <summary>
	/// The progress dialog of a conversion: a bar, a line a file in the detailed mode, Cancel while
	/// it runs, and the result with an offer to open the output folder once completed.
	/// </summary>
	public class FormProgress : Form
	{
		/// <summary>
		/// Info gets no text prefix; Success gets "[v] " and Error gets "[x] " on the first line of
		/// an added text.
		/// </summary>
		public enum CommonIcons
		{
			Info,
			Success,
			Error
		}

		private readonly ProgressBar bar = new ProgressBar ();
		private readonly ListView lines = new ListView ();
		private readonly Button cancelButton = new Button ();
		private readonly Button openFolderButton = new Button ();
		private ProgressDisplayMode displayMode;
		/// <summary>
		/// The folder opened by the Open folder button; it is updated on each call to
		/// ShowProgressForm.
		/// </summary>
		private string outDir;

		/// <summary>Raised by Cancel while the conversion runs.</summary>
		public event EventHandler CancelRequested;

		public FormProgress ()
		{
			Text = "Progress";
			ClientSize = new Size ( 460, 220 );
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			bar.SetBounds ( 10, 10, 440, 20 );
			lines.SetBounds ( 10, 40, 440, 136 );
			lines.View = View.Details;
			lines.HeaderStyle = ColumnHeaderStyle.None;
			// A single headerless column, so each added line is one row of plain text.
			lines.Columns.Add ( "", 420 );
			cancelButton.SetBounds ( 375, 186, 75, 26 );
			openFolderButton.SetBounds ( 255, 186, 110, 26 );
			openFolderButton.Text = "Open folder";
			openFolderButton.Click += delegate { FileUtils.OpenDirectory ( outDir ); };
			cancelButton.Click += OnCancelClick;
			Controls.AddRange ( new Control[] { bar, lines, cancelButton, openFolderButton } );
			// Set last, after every control exists, because the setter changes their visibility
			// and texts.
			DisplayMode = ProgressDisplayMode.ProgressSimple;
		}

		public ProgressDisplayMode DisplayMode
		{
			get { return displayMode; }
			set
			{
				displayMode = value;
				// In the simple mode only the bar is shown; both other modes show the lines.
				lines.Visible = value != ProgressDisplayMode.ProgressSimple;
				openFolderButton.Visible = value == ProgressDisplayMode.Completed;
				cancelButton.Text = value == ProgressDisplayMode.Completed ? "Close" : "Cancel";
				if ( value == ProgressDisplayMode.Completed )
				{
					// Fills the bar on completion even if the last reported percent was below 100.
					bar.Value = bar.Maximum;
				}
			}
		}

		/// <summary>The percent the bar shows.</summary>
		public int Progress
		{
			get { return bar.Value; }
			// Clamped to 0..100, the ProgressBar's default range, so 130 shows as 100 and -5 as 0
			// instead of throwing.
			set { bar.Value = Math.Max ( 0, Math.Min ( 100, value ) ); }
		}

		/// <summary>The texts of the lines, first to last.</summary>
		public IList<string> Lines
		{
			// ToList builds a new list on each call, so changing it does not change the dialog.
			get { return lines.Items.Cast<ListViewItem> ().Select ( item => item.Text ).ToList (); }
		}

		public void AddProcessString ( ProcessingString line )
		{
			// StringKind has only Success, so this always adds the success message with the
			// success icon and color.
			AddProcessString ( CommonData.ConversionCompleteSuccessful, CommonIcons.Success, GetColor ( ProgressColorKind.Success ) );
		}

		/// <summary>Adds the text, a list line a text line; the first one carries the icon.</summary>
		public void AddProcessString ( string text, CommonIcons icon, Color color )
		{
			// The prefix goes only on the first line, because the loop blanks it after one pass.
			string prefix = icon == CommonIcons.Error ? "[x] " : icon == CommonIcons.Success ? "[v] " : "";
			// TrimEnd drops trailing line breaks so they add no empty rows: "A\r\nB\r\n" with
			// Error gives "[x] A" and "B". An empty text still adds one row holding just the
			// prefix.
			foreach ( string line in text.TrimEnd ().Split ( new[] { Environment.NewLine }, StringSplitOptions.None ) )
			{
				ListViewItem item = lines.Items.Add ( prefix + line );
				item.ForeColor = color;
				// Scrolls each new row into view so the latest line is visible.
				item.EnsureVisible ();
				prefix = "";
			}
		}

		public void RemoveLastProcessString ()
		{
			// On an empty list this does nothing.
			if ( lines.Items.Count > 0 )
			{
				lines.Items.RemoveAt ( lines.Items.Count - 1 );
			}
		}

		public Color GetColor ( ProgressColorKind kind )
		{
			// Error maps to dark red, Success to dark green, and anything else to the system
			// window text color.
			return kind == ProgressColorKind.Error ? Color.DarkRed : kind == ProgressColorKind.Success ? Color.DarkGreen : SystemColors.WindowText;
		}

		public void HideAndClear ()
		{
			// Resets the lines and the bar but not DisplayMode, which the next run has to set
			// again.
			Hide ();
			lines.Items.Clear ();
			bar.Value = 0;
		}

		/// <summary>Shows the dialog; once completed it offers to open outDir.</summary>
		public void ShowProgressForm ( string outDir )
		{
			this.outDir = outDir;
			if ( !Visible )
			{
				// Shown without blocking, owned by the first open form when there is one; if the
				// dialog is already visible, only outDir changes.
				Show ( Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null );
			}
		}

		private void OnCancelClick ( object sender, EventArgs e )
		{
			// After completion the button reads Close, and pressing it hides and clears the
			// dialog. Before completion it only raises CancelRequested, which does nothing when no
			// handler is attached.
			if ( displayMode == ProgressDisplayMode.Completed )
			{
				HideAndClear ();
			}
			else if ( CancelRequested != null )
			{
				CancelRequested ( this, e );
			}
		}

		protected override void OnFormClosing ( FormClosingEventArgs e )
		{
			if ( e.CloseReason == CloseReason.UserClosing )
			{
				// A close by the user is cancelled and handled like the button, so the shared
				// instance is hidden instead of disposed and can be shown again.
				e.Cancel = true;
				OnCancelClick ( this, e );
			}
			base.OnFormClosing ( e );
		}
	}

	/// <summary>The options: shutdown after conversion, theme and culture.</summary>
	public class OptionsForm : Form
	{
		/// <summary>
		/// Stored as an integer, 1 for on and 0 for off.
		/// </summary>
		public const string ConvertShutdown_PN = "ConvertShutdown";
		public const string ITunesInstalled_PN = "ITunesInstalled";

		private readonly CheckBox shutdownBox = new CheckBox ();
		private readonly CheckBox iTunesBox = new CheckBox ();
		private readonly ComboBox themeBox = new ComboBox ();
		private readonly ComboBox cultureBox = new ComboBox ();
		private readonly Label versionLabel = new Label ();

		public OptionsForm ()
		{
			Text = "Options";
			ClientSize = new Size ( 360, 190 );
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			shutdownBox.Text = "Shut down the computer after conversion";
			shutdownBox.Name = "shutdownBox";
			shutdownBox.SetBounds ( 10, 10, 340, 22 );
			iTunesBox.Text = "iTunes installed";
			// Disabled: the box only shows the stored value, and ShowModal never writes it back.
			iTunesBox.Enabled = false;
			iTunesBox.SetBounds ( 10, 36, 340, 22 );
			themeBox.DropDownStyle = cultureBox.DropDownStyle = ComboBoxStyle.DropDownList;
			themeBox.Name = "themeBox";
			cultureBox.Name = "cultureBox";
			themeBox.SetBounds ( 100, 64, 250, 22 );
			cultureBox.SetBounds ( 100, 94, 250, 22 );
			cultureBox.Items.AddRange ( CultureInfo.GetCultures ( CultureTypes.SpecificCultures ).Select ( c => c.Name ).OrderBy ( n => n ).ToArray () );
			versionLabel.SetBounds ( 10, 126, 340, 20 );
			Button ok = new Button { Text = "OK", Name = "okButton", DialogResult = DialogResult.OK, Bounds = new Rectangle ( 190, 156, 75, 26 ) };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle ( 275, 156, 75, 26 ) };
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange ( new Control[] { shutdownBox, iTunesBox, new Label { Text = "Theme", Bounds = new Rectangle ( 10, 67, 90, 20 ) }, themeBox,
				new Label { Text = "Language", Bounds = new Rectangle ( 10, 97, 90, 20 ) }, cultureBox, versionLabel, ok, cancel } );
		}

		/// <summary>Shows the values of props; OK writes the chosen ones back into it.</summary>
		public DialogResult ShowModal ( PropsProvider props )
		{
			// Only a stored value of 1 checks the box; a missing value, which defaults to 0, or
			// any other number leaves it unchecked.
			shutdownBox.Checked = props.Get ( ConvertShutdown_PN, 0 ) == 1;
			iTunesBox.Checked = props.Get ( ITunesInstalled_PN, false );
			// The theme list is rebuilt on each call from AvailableThemes, so it reflects the
			// props passed in this time.
			themeBox.Items.Clear ();
			themeBox.Items.AddRange ( props.Get ( Defs.PN.AvailableThemes.ToString (), new List<string> () ).ToArray () );
			themeBox.SelectedItem = props.GetString ( Defs.PN.CurrentTheme.ToString () );
			cultureBox.SelectedItem = props.GetString ( Defs.PN.CurrentCulture.ToString () );
			versionLabel.Text = "Version " + props.GetString ( Defs.PN.VersionStr.ToString () );
			// The dialog is modal; Cancel or closing it leaves props untouched.
			DialogResult result = ShowDialog ();
			if ( result == DialogResult.OK )
			{
				props.Set ( ConvertShutdown_PN, shutdownBox.Checked ? 1 : 0 );
				// With no theme selected, for example when the stored theme is not in the list,
				// the stored value is kept.
				if ( themeBox.SelectedItem != null )
				{
					props.Set ( Defs.PN.CurrentTheme.ToString (), themeBox.SelectedItem );
				}
				if ( cultureBox.SelectedItem != null )
				{
					props.Set ( Defs.PN.CurrentCulture.ToString (), cultureBox.SelectedItem );
				}
			}
			return result;
		}
	}

	public static class LabelMaskHelper
	{
		/// <summary>Edits the naming format of the button, with a preview of one output name; OK stores it.</summary>
		public static void ShowLabelMaskDlg ( NamingFormatButton button, IWin32Window owner )
		{
			// The dialog and its controls are built for each call and disposed when the using
			// block ends.
			using ( Form dialog = new Form () )
			{
				dialog.Text = "Naming format";
				dialog.ClientSize = new Size ( 400, 110 );
				dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
				dialog.MinimizeBox = dialog.MaximizeBox = dialog.ShowInTaskbar = false;
				dialog.StartPosition = FormStartPosition.CenterParent;
				// Reading button.NamingFormat goes through its NameProvider, which must be set
				// before this is called.
				TextBox formatBox = new TextBox { Name = "formatBox", Text = button.NamingFormat, Bounds = new Rectangle ( 10, 10, 380, 22 ) };
				Label preview = new Label { Name = "previewLabel", Bounds = new Rectangle ( 10, 40, 380, 20 ) };
				EventHandler showPreview = delegate
				{
					// Uses "video" as a sample source name: format "%FileName%_hd" with Extension
					// ".mp4" previews "video_hd.mp4".
					preview.Text = formatBox.Text.Replace ( AppFx.FileNameProvider.NameField, "video" ) + button.Extension;
				};
				formatBox.TextChanged += showPreview;
				// Called once directly, so the preview shows the current format before any typing.
				showPreview ( formatBox, EventArgs.Empty );
				Button ok = new Button { Text = "OK", Name = "okButton", DialogResult = DialogResult.OK, Bounds = new Rectangle ( 230, 76, 75, 26 ) };
				Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle ( 315, 76, 75, 26 ) };
				dialog.AcceptButton = ok;
				dialog.CancelButton = cancel;
				dialog.Controls.AddRange ( new Control[] { formatBox, preview, ok, cancel } );
				if ( dialog.ShowDialog ( owner ) == DialogResult.OK )
				{
					// Only OK writes the text, and it goes into the button's FileNameProvider and
					// so into the names it makes.
					button.NamingFormat = formatBox.Text;
				}
			}
		}
	}

	/// <summary>The tags of the rows: one line a row, OK keeps the typed values on the rows.</summary>
	public class ConversionDialog : Form
	{
		/// <summary>
		/// The order here must match both the cell values filled in ShowModal and cells 1 to 7 read
		/// back there, because column 0 is the file name.
		/// </summary>
		private static readonly string[] columns = { "Title", "Artist", "Album", "Genre", "Year", "Track", "Comment" };
		private readonly DataGridView grid = new DataGridView ();

		public ConversionDialog ()
		{
			Text = "Tags";
			ClientSize = new Size ( 640, 240 );
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = ShowInTaskbar = false;
			grid.Name = "grid";
			grid.SetBounds ( 10, 10, 620, 184 );
			grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			grid.AllowUserToAddRows = grid.AllowUserToDeleteRows = false;
			grid.Columns.Add ( "File", "File" );
			// The file name column is read-only; only the tag columns can be edited.
			grid.Columns[0].ReadOnly = true;
			foreach ( string column in columns )
			{
				grid.Columns.Add ( column, column );
			}
			Button ok = new Button { Text = "OK", Name = "okButton", DialogResult = DialogResult.OK, Bounds = new Rectangle ( 470, 204, 75, 26 ), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle ( 555, 204, 75, 26 ), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange ( new Control[] { grid, ok, cancel } );
		}

		public bool ShowModal ( IWin32Window owner, IList<ConversionItem> items )
		{
			grid.Rows.Clear ();
			foreach ( ConversionItem item in items )
			{
				// Every item's Info must be a BasicInfo, or the cast throws.
				BasicInfo info = (BasicInfo)item.Info;
				grid.Rows.Add ( item.Name, info.TagTitle, info.TagArtist, info.TagAlbum, info.TagGenreName, info.TagYear, info.TagTrack, info.TagComment );
			}
			// Any result other than OK returns false before anything is written, so the items keep
			// their tags.
			if ( ShowDialog ( owner ) != DialogResult.OK )
			{
				return false;
			}
			// Commits the cell still being edited, so its typed value is in Value before the rows
			// are read.
			grid.EndEdit ();
			// Row i was filled from item i, so each row's cells are written back to the same item.
			for ( int i = 0; i < items.Count; i++ )
			{
				BasicInfo info = (BasicInfo)items[i].Info;
				DataGridViewCellCollection cells = grid.Rows[i].Cells;
				// Every tag of every row is written back, including unchanged ones, which keep the
				// values the row was filled with.
				info.TagTitle = (string)cells[1].Value;
				info.TagArtist = (string)cells[2].Value;
				info.TagAlbum = (string)cells[3].Value;
				info.TagGenreName = (string)cells[4].Value;
				info.TagYear = (string)cells[5].Value;
				info.TagTrack = (string)cells[6].Value;
				info.TagComment = (string)cells[7].Value;
			}
			return true;
		}
	}
}
