/*
 * Keeps the conversion presets and edits them in a dialog. PresetCollection is read and written as
 * XML with XmlSerializer, each Preset as a Preset element with its fields as attributes. The
 * editor works on a deep copy made by Clone: the list box and the copy's Presets stay
 * index-parallel, ShowPreset copies the selected preset into the fields, and StorePreset copies
 * each field edit back as it happens. Only OK replaces PresetCollection with the copy; Cancel
 * leaves the caller's collection untouched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using DVDVideoSoft.Utils;

namespace DVDVideoSoft.PresetEditor
{
	public class Preset
	{
		[XmlAttribute] public string Name = "";
		[XmlAttribute] public string Category = "";
		[XmlAttribute] public string Extension = "";
		[XmlAttribute] public string Format = "";
		[XmlAttribute] public string Codec = "";
		[XmlAttribute] public int VideoWidth;
		[XmlAttribute] public int VideoHeight;

		public Preset Clone ()
		{
			// A shallow copy is enough: every field is a string or an int, so the copy can be
			// edited without touching the original.
			return (Preset)MemberwiseClone ();
		}
	}

	/// <summary>
	/// The presets, read from the file that ships beside the program or from the user's copy,
	/// which Save writes.
	/// </summary>
	[XmlRoot ( "Presets" )]
	public class PresetCollection
	{
		[XmlAttribute] public string DefaultCategory = "";
		[XmlElement ( "Preset" )] public List<Preset> Presets = new List<Preset> ();
		/// <summary>
		/// Not serialized; it is set after loading, and Save writes to this path.
		/// </summary>
		[XmlIgnore] public string UserFileName;

		/// <summary>The categories of the presets, in the order they first appear.</summary>
		public IList<string> Categories
		{
			get { return Presets.Select ( p => p.Category ).Distinct ().ToList (); }
		}

		/// <summary>The user's copy when it can be read, else the shipped file; null when neither can.</summary>
		public static PresetCollection Load ( string userFileName, string shippedFileName )
		{
			// Any failure, a missing file or bad XML alike, moves on to the next name; the order
			// makes the user's copy win.
			foreach ( string fileName in new[] { userFileName, shippedFileName } )
			{
				try
				{
					using ( FileStream stream = File.OpenRead ( fileName ) )
					{
						PresetCollection presets = (PresetCollection)new XmlSerializer ( typeof ( PresetCollection ) ).Deserialize ( stream );
						// Set to the user's path even when the shipped file was read, so Save
						// never overwrites the shipped file.
						presets.UserFileName = userFileName;
						return presets;
					}
				}
				catch ( Exception )
				{
				}
			}
			return null;
		}

		public PresetCollection Clone ()
		{
			// MemberwiseClone copies DefaultCategory and UserFileName; the preset list is replaced
			// by copies of each preset, so editing the clone leaves this collection as it was.
			PresetCollection copy = (PresetCollection)MemberwiseClone ();
			copy.Presets = Presets.Select ( p => p.Clone () ).ToList ();
			return copy;
		}

		public void Save ()
		{
			// The folder is created first because the user's folder may not exist yet; File.Create
			// then replaces any earlier file.
			Directory.CreateDirectory ( Path.GetDirectoryName ( UserFileName ) );
			using ( FileStream stream = File.Create ( UserFileName ) )
			{
				new XmlSerializer ( typeof ( PresetCollection ) ).Serialize ( stream, this );
			}
		}
	}

	public interface IPresetEditor
	{
		/// <summary>
		/// The keys name lists in a PropsProvider; the form's ShowModal reads three of them as
		/// List&lt;string&gt;.
		/// </summary>
		string FormatsKey { get; }
		string CodecsKey { get; }
		string ExtenderKey { get; }
		string ExtensionsKey { get; }
		PresetCollection PresetCollection { get; set; }
		bool ShowModal ( IWin32Window owner, PropsProvider props, Preset preset, out Preset editedPreset );
		void SetIcon ( Icon icon );
	}

	/// <summary>
	/// The preset editor: adds, changes and deletes presets of a copy of the collection, which OK
	/// hands back.
	/// </summary>
	public class PresetEditorForm : Form, IPresetEditor
	{
		private readonly ListBox presetList = new ListBox ();
		private readonly TextBox nameBox = new TextBox ();
		private readonly ComboBox categoryBox = new ComboBox ();
		private readonly ComboBox extensionBox = new ComboBox ();
		private readonly ComboBox formatBox = new ComboBox ();
		private readonly ComboBox codecBox = new ComboBox ();
		private readonly NumericUpDown widthBox = new NumericUpDown ();
		private readonly NumericUpDown heightBox = new NumericUpDown ();
		private PresetCollection presets;
		/// <summary>
		/// Set while ShowPreset fills the fields, so the change events they raise don't store
		/// half-loaded values back.
		/// </summary>
		private bool loading;

		public PresetEditorForm ()
		{
			Text = "Presets";
			ClientSize = new Size ( 500, 300 );
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			presetList.SetBounds ( 10, 10, 200, 240 );
			presetList.Name = "presetList";
			presetList.SelectedIndexChanged += delegate { ShowPreset (); };
			Controls.Add ( presetList );
			// Each field gets a caption and a row 30 pixels below the last; names follow the
			// caption, as nameBox or widthBox.
			Control[] fields = { nameBox, categoryBox, extensionBox, formatBox, codecBox, widthBox, heightBox };
			string[] captions = { "Name", "Category", "Extension", "Format", "Codec", "Width", "Height" };
			for ( int i = 0; i < fields.Length; i++ )
			{
				Controls.Add ( new Label { Text = captions[i], Bounds = new Rectangle ( 220, 13 + i * 30, 70, 20 ) } );
				fields[i].SetBounds ( 290, 10 + i * 30, 200, 22 );
				fields[i].Name = captions[i].ToLowerInvariant () + "Box";
				// Text fields store on TextChanged; the two number boxes store on ValueChanged
				// below.
				if ( !( fields[i] is NumericUpDown ) )
				{
					fields[i].TextChanged += delegate { StorePreset (); };
				}
				Controls.Add ( fields[i] );
			}
			// NumericUpDown's default limits are 0 to 100; sizes up to 7680 are allowed, so a
			// preset's width and height must lie in 0..7680, as setting Value outside its range
			// throws.
			widthBox.Maximum = heightBox.Maximum = 7680;
			widthBox.ValueChanged += delegate { StorePreset (); };
			heightBox.ValueChanged += delegate { StorePreset (); };
			AddButton ( "Add", 10, delegate { AddPreset (); } );
			AddButton ( "Delete", 90, delegate { DeletePreset (); } );
			// OK and Cancel get no click handler: their DialogResult closes the dialog, and
			// AcceptButton and CancelButton map Enter and Esc to them.
			AcceptButton = AddButton ( "OK", 330, null );
			( (Button)AcceptButton ).DialogResult = DialogResult.OK;
			CancelButton = AddButton ( "Cancel", 410, null );
			( (Button)CancelButton ).DialogResult = DialogResult.Cancel;
		}

		public string FormatsKey
		{
			get { return "PresetEditor.Formats"; }
		}

		public string CodecsKey
		{
			get { return "PresetEditor.Codecs"; }
		}

		public string ExtenderKey
		{
			get { return "PresetEditor.Extender"; }
		}

		public string ExtensionsKey
		{
			get { return "PresetEditor.Extensions"; }
		}

		public PresetCollection PresetCollection { get; set; }

		public void SetIcon ( Icon icon )
		{
			Icon = icon;
		}

		public bool ShowModal ( IWin32Window owner, PropsProvider props, Preset preset, out Preset editedPreset )
		{
			// All editing happens on this copy; the caller's collection changes only by the
			// assignment after OK.
			presets = PresetCollection.Clone ();
			// A missing list leaves that box with no choices; text can still be typed into it.
			FillChoices ( formatBox, props.Get<List<string>> ( FormatsKey, null ) );
			FillChoices ( codecBox, props.Get<List<string>> ( CodecsKey, null ) );
			FillChoices ( extensionBox, props.Get<List<string>> ( ExtensionsKey, null ) );
			FillChoices ( categoryBox, presets.Categories );
			presetList.Items.Clear ();
			foreach ( Preset p in presets.Presets )
			{
				presetList.Items.Add ( p.Name );
			}
			// Selects the given preset by its place in the original, which the copy keeps. A
			// preset not found and an empty list both give -1, no selection. Setting the index
			// shows the preset through SelectedIndexChanged.
			presetList.SelectedIndex = Math.Min ( PresetCollection.Presets.IndexOf ( preset ), presetList.Items.Count - 1 );
			bool ok = ShowDialog ( owner ) == DialogResult.OK;
			// The preset comes from the copy, even after Cancel, and is null when nothing is
			// selected.
			editedPreset = presetList.SelectedIndex >= 0 ? presets.Presets[presetList.SelectedIndex] : null;
			if ( ok )
			{
				PresetCollection = presets;
			}
			return ok;
		}

		private Button AddButton ( string text, int x, EventHandler click )
		{
			// Buttons sit on one row at y 262 and are named from their lowercased text plus
			// Button, as okButton.
			Button button = new Button { Text = text, Name = text.ToLowerInvariant () + "Button", Bounds = new Rectangle ( x, 262, 75, 26 ) };
			if ( click != null )
			{
				button.Click += click;
			}
			Controls.Add ( button );
			return button;
		}

		private static void FillChoices ( ComboBox box, IList<string> choices )
		{
			box.Items.Clear ();
			if ( choices != null )
			{
				box.Items.AddRange ( choices.ToArray () );
			}
		}

		private Preset SelectedPreset
		{
			get { return presetList.SelectedIndex >= 0 ? presets.Presets[presetList.SelectedIndex] : null; }
		}

		private void ShowPreset ()
		{
			Preset preset = SelectedPreset;
			if ( preset == null )
			{
				return;
			}
			// Without this flag the first assignment would fire StorePreset, which would copy the
			// other fields, still showing the previous preset, into this one.
			loading = true;
			nameBox.Text = preset.Name;
			categoryBox.Text = preset.Category;
			extensionBox.Text = preset.Extension;
			formatBox.Text = preset.Format;
			codecBox.Text = preset.Codec;
			widthBox.Value = preset.VideoWidth;
			heightBox.Value = preset.VideoHeight;
			loading = false;
		}

		private void StorePreset ()
		{
			Preset preset = SelectedPreset;
			// Skips the events raised by ShowPreset and any edit made with nothing selected.
			if ( loading || preset == null )
			{
				return;
			}
			preset.Name = nameBox.Text;
			preset.Category = categoryBox.Text;
			preset.Extension = extensionBox.Text;
			preset.Format = formatBox.Text;
			preset.Codec = codecBox.Text;
			preset.VideoWidth = (int)widthBox.Value;
			preset.VideoHeight = (int)heightBox.Value;
			// The list entry follows the name box and is rewritten only when the name differs.
			if ( (string)presetList.Items[presetList.SelectedIndex] != preset.Name )
			{
				presetList.Items[presetList.SelectedIndex] = preset.Name;
			}
		}

		private void AddPreset ()
		{
			// A new preset starts as a copy of the selected one, or blank with nothing selected,
			// and is appended to both lists at the same index.
			Preset preset = SelectedPreset != null ? SelectedPreset.Clone () : new Preset ();
			preset.Name = "New preset";
			presets.Presets.Add ( preset );
			presetList.Items.Add ( preset.Name );
			// Selecting it shows it in the fields through SelectedIndexChanged.
			presetList.SelectedIndex = presetList.Items.Count - 1;
		}

		private void DeletePreset ()
		{
			int index = presetList.SelectedIndex;
			if ( index < 0 )
			{
				return;
			}
			// Removed at the same index from both lists so they stay parallel.
			presets.Presets.RemoveAt ( index );
			presetList.Items.RemoveAt ( index );
			// Selects the preset that moved into the freed place, or the new last one; after the
			// only preset goes, -1 leaves nothing selected.
			presetList.SelectedIndex = Math.Min ( index, presetList.Items.Count - 1 );
		}
	}
}
