using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.Controls;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Utils;

namespace FreeVideoToApp
{
	public sealed partial class Main
	{
		private static readonly string iTunesPlaylistEnabled_PN;
		private static readonly string LastOutputFolder_PN;
		private static readonly string LastPresetIndex_PN;
		private static readonly string LastCategoryIndex_PN;

		private IContainer components;
		private Button addFilesButton;
		private Button tagsButton;
		private Button pauseButton;
		private FileListView fileListView;
		private ListStateLabel FileListState;
		private Label outputFolderLabel;
		private TextBox outputFolderBox;
		private Button browseButton;
		private Button openFolderButton;
		private Label categoryLabel;
		private ComboBox categoryCombo;
		private PresetComboBox presetCombo;
		private Button editPresetsButton;
		private NamingFormatButton namingFormatButton;
		private Button startButton;
		private Button optionsButton;
		private Button closeButton;
		private ContextMenuStrip fileListMenu;
		private ToolStripMenuItem playMenuItem;
		private ToolStripMenuItem audioTrackMenuItem;
		private ToolStripMenuItem removeMenuItem;
		private ToolStripMenuItem clearMenuItem;
		private ToolStripMenuItem moveUpMenuItem;
		private ToolStripMenuItem moveDownMenuItem;
		private ToolStripMenuItem saveListMenuItem;
		private ToolStripMenuItem loadListMenuItem;
		private OpenFileDialog openFileDialog;
		private SaveFileDialog saveFileDialog;
		private OpenFileDialog openPlaylistDialog;
		private FolderBrowserDialog folderDialog;
		private Timer progressTimer;
		private Timer refreshTimer;

		private PresetCollection presetCollection;
		private readonly ResourceManager resourceManager = new ResourceManager ( "FreeVideoToApp.Categories", typeof ( Main ).Assembly );
		private Converter avConverter;
		private readonly AudioPlayer audioPlayer = new AudioPlayer ();
		private IList<ConversionItem> conversionItems;
		private bool? iTunesInstalled;
		private int itemIndex = -1;
		private int progressCount;
		private int progressLimit;
		private bool showOfferScreen;
		private volatile bool isConversionRunning;
		private bool isThemeInactive;

		private void InitializeComponent ()
		{
			components = new Container ();
			addFilesButton = new Button ();
			tagsButton = new Button ();
			pauseButton = new Button ();
			fileListView = new FileListView ();
			FileListState = new ListStateLabel ();
			outputFolderLabel = new Label ();
			outputFolderBox = new TextBox ();
			browseButton = new Button ();
			openFolderButton = new Button ();
			categoryLabel = new Label ();
			categoryCombo = new ComboBox ();
			presetCombo = new PresetComboBox ();
			editPresetsButton = new Button ();
			namingFormatButton = new NamingFormatButton ();
			startButton = new Button ();
			optionsButton = new Button ();
			closeButton = new Button ();
			fileListMenu = new ContextMenuStrip ( components );
			playMenuItem = new ToolStripMenuItem ();
			audioTrackMenuItem = new ToolStripMenuItem ();
			removeMenuItem = new ToolStripMenuItem ();
			clearMenuItem = new ToolStripMenuItem ();
			moveUpMenuItem = new ToolStripMenuItem ();
			moveDownMenuItem = new ToolStripMenuItem ();
			saveListMenuItem = new ToolStripMenuItem ();
			loadListMenuItem = new ToolStripMenuItem ();
			openFileDialog = new OpenFileDialog ();
			saveFileDialog = new SaveFileDialog ();
			openPlaylistDialog = new OpenFileDialog ();
			folderDialog = new FolderBrowserDialog ();
			progressTimer = new Timer ( components );
			SuspendLayout ();

			addFilesButton.Name = "addFilesButton";
			addFilesButton.Text = "Add files...";
			addFilesButton.Bounds = new Rectangle ( 10, 10, 100, 30 );
			addFilesButton.Click += AddFilesFromDialog;

			tagsButton.Name = "tagsButton";
			tagsButton.Text = "Tags...";
			tagsButton.Bounds = new Rectangle ( 120, 10, 90, 30 );
			tagsButton.Click += ShowConversionDialog;

			pauseButton.Name = "pauseButton";
			pauseButton.Visible = false;

			fileListView.Name = "fileListView";
			fileListView.Bounds = new Rectangle ( 10, 50, 620, 250 );
			fileListView.View = View.Details;
			fileListView.FullRowSelect = true;
			fileListView.HideSelection = false;
			fileListView.AllowDrop = true;
			fileListView.Columns.Add ( "File", 490 );
			fileListView.Columns.Add ( "Duration", 100 );
			fileListView.ContextMenuStrip = fileListMenu;
			fileListView.DragEnter += OnFilesDragEnter;
			fileListView.DragDrop += OnFilesDragDrop;
			fileListView.SelectedIndexChanged += RefreshButtonStates;

			FileListState.Name = "FileListState";
			FileListState.List = fileListView;
			FileListState.Text = "Add files with the button above, or drop them here";
			FileListState.TextAlign = ContentAlignment.MiddleCenter;
			FileListState.BackColor = SystemColors.Window;
			FileListState.Bounds = new Rectangle ( 20, 160, 600, 22 );
			FileListState.AllowDrop = true;
			FileListState.DragEnter += OnFilesDragEnter;
			FileListState.DragDrop += OnFilesDragDrop;

			playMenuItem.Name = "playMenuItem";
			playMenuItem.Text = GetPlayMenuText ();
			playMenuItem.Click += OnPlayMenuItemClick;
			audioTrackMenuItem.Name = "audioTrackMenuItem";
			audioTrackMenuItem.Text = "Audio track";
			removeMenuItem.Name = "removeMenuItem";
			removeMenuItem.Text = "Remove";
			removeMenuItem.Click += RemoveSelectedFiles;
			clearMenuItem.Name = "clearMenuItem";
			clearMenuItem.Text = "Clear";
			clearMenuItem.Click += ResetListView;
			moveUpMenuItem.Name = "moveUpMenuItem";
			moveUpMenuItem.Text = "Move up";
			moveUpMenuItem.Click += MoveSelectedFilesUp;
			moveDownMenuItem.Name = "moveDownMenuItem";
			moveDownMenuItem.Text = "Move down";
			moveDownMenuItem.Click += MoveSelectedFilesDown;
			saveListMenuItem.Name = "saveListMenuItem";
			saveListMenuItem.Text = "Save list...";
			saveListMenuItem.Click += SaveListToFile;
			loadListMenuItem.Name = "loadListMenuItem";
			loadListMenuItem.Text = "Load list...";
			loadListMenuItem.Click += LoadPlaylistFromFile;
			fileListMenu.Items.AddRange ( new ToolStripItem[] { playMenuItem, audioTrackMenuItem, new ToolStripSeparator (), removeMenuItem, clearMenuItem,
				moveUpMenuItem, moveDownMenuItem, new ToolStripSeparator (), saveListMenuItem, loadListMenuItem } );
			fileListMenu.Opening += delegate { UpdateSelectionInfo (); };

			outputFolderLabel.Text = "Output folder";
			outputFolderLabel.Bounds = new Rectangle ( 10, 315, 88, 20 );
			outputFolderBox.Name = "outputFolderBox";
			outputFolderBox.Bounds = new Rectangle ( 100, 312, 260, 22 );
			outputFolderBox.KeyDown += OnOutputFolderKeyDown;
			outputFolderBox.Leave += ApplyOutputFolder;
			browseButton.Name = "browseButton";
			browseButton.Text = "Browse...";
			browseButton.Bounds = new Rectangle ( 365, 310, 80, 26 );
			browseButton.Click += OnBrowseClick;
			openFolderButton.Name = "openFolderButton";
			openFolderButton.Text = "Open folder";
			openFolderButton.Bounds = new Rectangle ( 450, 310, 95, 26 );
			openFolderButton.Click += OnOpenFolderClick;

			categoryLabel.Name = "categoryLabel";
			categoryLabel.Text = "Category";
			categoryLabel.Bounds = new Rectangle ( 10, 350, 88, 20 );
			categoryCombo.Name = "categoryCombo";
			categoryCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			categoryCombo.Bounds = new Rectangle ( 100, 347, 120, 22 );
			presetCombo.Name = "presetCombo";
			presetCombo.Bounds = new Rectangle ( 225, 347, 135, 22 );
			editPresetsButton.Name = "editPresetsButton";
			editPresetsButton.Text = "Presets...";
			editPresetsButton.Bounds = new Rectangle ( 365, 345, 80, 26 );
			editPresetsButton.Click += EditPresets;
			namingFormatButton.Name = "namingFormatButton";
			namingFormatButton.Text = "Naming...";
			namingFormatButton.Bounds = new Rectangle ( 450, 345, 95, 26 );
			namingFormatButton.Click += EditNamingFormat;

			startButton.Name = "startButton";
			startButton.Text = "Convert";
			startButton.Bounds = new Rectangle ( 555, 310, 75, 61 );
			startButton.Click += OnStartConversion;
			optionsButton.Name = "optionsButton";
			optionsButton.Text = "Options...";
			optionsButton.Bounds = new Rectangle ( 10, 390, 90, 28 );
			optionsButton.Click += EditOptions;
			closeButton.Name = "closeButton";
			closeButton.Text = "Close";
			closeButton.Bounds = new Rectangle ( 555, 390, 75, 28 );
			closeButton.Click += delegate { Close (); };

			openFileDialog.Title = "Add files";
			saveFileDialog.Filter = openPlaylistDialog.Filter = "Lists|*.txt|All files|*.*";
			saveFileDialog.DefaultExt = "txt";
			progressTimer.Interval = 500;
			progressTimer.Tick += OnProgressTimerTick;

			ClientSize = new Size ( 640, 430 );
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Controls.AddRange ( new Control[] { addFilesButton, tagsButton, FileListState, fileListView, outputFolderLabel, outputFolderBox, browseButton,
				openFolderButton, categoryLabel, categoryCombo, presetCombo, editPresetsButton, namingFormatButton, startButton, optionsButton, closeButton } );
			Shown += OnFormShownEmpty;
			Closing += OnMainClosing;
			ResumeLayout ( false );
		}

		protected override void Dispose ( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose ();
			}
			base.Dispose ( disposing );
		}
	}
}
