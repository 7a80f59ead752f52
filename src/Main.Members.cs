/*
 * Builds the main window and runs conversions of the listed items. The constructor loads the
 * presets, the user's copy first, and lays out the form. The list's menus follow the selection
 * through UpdateSelectionInfo, and the play item toggles an audio preview with a timer.
 * ConvertItems converts the items one by one on a BackgroundWorker, filling a fresh
 * ConversionErrors and a running byte total that the message getters below read after the run. A
 * cancel request stops both the worker's loop and the converter's current item, and
 * ModifyStatusText shows the progress in the window title while isConversionRunning is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;

namespace FreeVideoToApp
{
	public sealed partial class Main
	{
		private const string PresetsFileName = "presets.xml";

		private LayoutAdjuster layoutAdjuster;
		private ConversionDialog conversionDialog;
		private BackgroundWorker conversionWorker;
		/// <summary>
		/// Starts empty so the error getters have an array to read before the first run; each
		/// ConvertItems replaces it with one sized to its items.
		/// </summary>
		private ConversionErrors conversionErrors = new ConversionErrors ( 0 );
		/// <summary>
		/// Total bytes written by the items of the current run; ConvertItems resets it to zero.
		/// </summary>
		private long videoFileSize;

		public Main ()
		{
			// Must come first: the lines below set properties of the controls it creates.
			InitializeComponent ();
			avConverter = new Converter ( OutFileNameProvider );
			namingFormatButton.NameProvider = OutFileNameProvider;
			// Tries the user's copy in the personal profile folder, then the file beside the
			// program's assembly; either way a later save goes to the user's copy.
			presetCollection = PresetCollection.Load ( Path.Combine ( appPersonalProfileDir, PresetsFileName ),
				Path.Combine ( Path.GetDirectoryName ( typeof ( Main ).Assembly.Location ), PresetsFileName ) );
			// Neither file could be read: the user is warned and an empty collection is used,
			// still pointed at the user's file so a save creates it.
			if ( presetCollection == null )
			{
				MessageBox.Show ( CommonData.FailedToLoadPresets, CommonData.Warning );
				presetCollection = new PresetCollection { UserFileName = Path.Combine ( appPersonalProfileDir, PresetsFileName ) };
			}
			InitializeControls ();
			InitializeForm ();
			// The last output folder stored under LastOutputFolder_PN, or the profile folder when
			// none is stored.
			outputFolderBox.Text = propsProvider.GetString ( LastOutputFolder_PN ) ?? appPersonalProfileDir;
			layoutAdjuster = new LayoutAdjuster ();
			layoutAdjuster.Init ( this );
			layoutAdjuster.Adjust ( !isThemeInactive, true );
			// Only a collection with exactly one category calls ArrangeControls; the empty
			// fallback has zero categories and skips it.
			if ( presetCollection.Categories.Count == 1 )
			{
				layoutAdjuster.ArrangeControls ( true );
			}
			// The progress window's cancel goes to OnConversionCancelRequested, which ends a
			// running conversion.
			ProgressForm.CancelRequested += OnConversionCancelRequested;
			Text = GetAppTitleWithVersion ();
		}

		private string OutDir
		{
			// Always ends in exactly one backslash: C:\out and C:\out\\ both give C:\out\, and an
			// empty box gives a lone backslash.
			get { return outputFolderBox.Text.TrimEnd ( '\\', '/' ) + "\\"; }
		}

		private void PrepareOutputDirectory ( string outDir )
		{
			// Does nothing when the folder exists and also creates missing parent folders; it
			// throws when the path can't be created.
			Directory.CreateDirectory ( outDir );
		}

		private string GetInputFileFilter ()
		{
			// The extensions carry their dots, so this gives *.mp4;*.avi;... as the single pattern
			// of the first filter entry, in the file dialogs' description|pattern form.
			string extensions = "*" + String.Join ( ";*", Converter.Extensions );
			return "Video and audio files|" + extensions + "|All files|*.*";
		}

		private bool CheckITunesInstalled ()
		{
			return IsITunesInstalled ();
		}

		private ConverterConfig GetConverterConfig ()
		{
			return Converter.GetConfig ();
		}

		private IPresetEditor CreatePresetEditor ()
		{
			IPresetEditor editor = new PresetEditorForm ();
			editor.SetIcon ( Icon );
			return editor;
		}

		private NamingFormatButton GetNamingFormatButton ()
		{
			return namingFormatButton;
		}

		private ConversionDialog GetConversionDialog ()
		{
			// Created on first use and reused, so every later call returns the same dialog.
			if ( conversionDialog == null )
			{
				conversionDialog = new ConversionDialog ();
			}
			return conversionDialog;
		}

		private void updatePlaylistView ()
		{
			layoutAdjuster.UpdateBackgroundImage ();
		}

		/// <summary>Enables the list's menu items by the selection, and lists the audio tracks of a single selected row.</summary>
		private void UpdateSelectionInfo ()
		{
			ConversionItem item = GetSingleSelectedItem ();
			// Play stays enabled while the player is open, so the same item can stop the preview
			// even with nothing selected.
			playMenuItem.Enabled = item != null || audioPlayer.IsOpen;
			removeMenuItem.Enabled = moveUpMenuItem.Enabled = moveDownMenuItem.Enabled = fileListView.SelectedItems.Count > 0;
			// The track submenu is rebuilt on each call, so it never holds tracks of an earlier
			// selection.
			audioTrackMenuItem.DropDownItems.Clear ();
			if ( item != null )
			{
				// Info and TrackSet must hold a ConversionInfo and a TrackSet; the casts throw
				// otherwise.
				List<int> selected = ( (ConversionInfo)item.Info ).SelectedAudioTrackIds;
				foreach ( TrackSet.BasicTrackInfo track in ( (TrackSet)item.TrackSet ).Tracks )
				{
					ToolStripMenuItem trackItem = new ToolStripMenuItem ( track.Name );
					// The track id rides in Tag for the click handler.
					trackItem.Tag = track.Id;
					// Only the first selected audio id gets a check mark; with no ids, no track is
					// checked.
					trackItem.Checked = selected.Count > 0 && selected[0] == track.Id;
					trackItem.Click += ApplyAudioTrackSelection;
					audioTrackMenuItem.DropDownItems.Add ( trackItem );
				}
			}
			audioTrackMenuItem.Enabled = audioTrackMenuItem.DropDownItems.Count > 0;
		}

		private void OnPlayMenuItemClick ( object sender, EventArgs e )
		{
			// Toggles: while the player is open a click stops the preview and disposes its timer;
			// otherwise it opens the selected item.
			if ( audioPlayer.IsOpen )
			{
				refreshTimer.Stop ();
				refreshTimer.Dispose ();
				audioPlayer.Close ();
			}
			else
			{
				ConversionItem item = GetSingleSelectedItem ();
				if ( item == null )
				{
					return;
				}
				audioPlayer.Open ( item.FileName );
				refreshTimer = new Timer ();
				// The interval is the item's duration in milliseconds, at least one second: 3.5 s
				// gives 3500, and an unknown duration of -1 gives 1000.
				refreshTimer.Interval = (int)Math.Max ( 1000, ( (ConversionInfo)item.Info ).Duration * 1000 );
				refreshTimer.Tick += OnRefreshTimerTick;
				refreshTimer.Start ();
			}
			playMenuItem.Text = GetPlayMenuText ();
		}

		private string GetPlayMenuText ()
		{
			return audioPlayer.IsOpen ? CommonData.Stop : CommonData.Play;
		}

		/// <summary>
		/// Converts the items with the selected preset on a worker; progress goes to the progress
		/// dialog, a failed item is recorded in its slot of the errors.
		/// </summary>
		private void ConvertItems ( IList<ConversionItem> items )
		{
			Preset preset = GetSelectedPreset ();
			// A new array per run with one slot per item; the field is pointed at it so the
			// message getters report this run.
			ConversionErrors errors = new ConversionErrors ( items.Count );
			conversionErrors = errors;
			videoFileSize = 0;
			isConversionRunning = true;
			// The progress list starts with the first file as the current entry; the end-of-item
			// reports below replace it.
			ProgressForm.AddProcessString ( items.Count > 0 ? Path.GetFileName ( items[0].FileName ) : "", FormProgress.CommonIcons.Info, ProgressForm.GetColor ( ProgressColorKind.Current ) );
			BackgroundWorker worker = new BackgroundWorker ();
			worker.WorkerReportsProgress = true;
			worker.WorkerSupportsCancellation = true;
			worker.DoWork += delegate ( object sender, DoWorkEventArgs e )
			{
				try
				{
					// CancellationPending is checked before each item, so a cancel stops the run
					// before the next file starts.
					for ( int i = 0; i < items.Count && !worker.CancellationPending; i++ )
					{
						// The progress lambda uses this copy of i.
						int index = i;
						try
						{
							// The overall percent blends finished items with the current one: with
							// 4 items, item index 1 at 50 % gives (100 + 50) / 4 = 37.
							videoFileSize += avConverter.Convert ( items[i], preset, percent => worker.ReportProgress ( ( index * 100 + percent ) / items.Count ) );
						}
						catch ( Exception ex )
						{
							if ( Log.IsErrorEnabled )
							{
								Log.Error ( "Convert " + items[i].FileName + ": " + ex.ToString () );
							}
							// An item that fails because of a cancel is not recorded as an error.
							if ( !worker.CancellationPending )
							{
								errors.ErrorInfos[i] = new BasicErrorInfo ( items[i].FileName, ex.Message );
							}
						}
						// After each item, converted or failed, the percent of finished items goes
						// out with the index as UserState, which the handler below reads: index 1
						// of 4 gives 50.
						worker.ReportProgress ( ( i + 1 ) * 100 / items.Count, i );
					}
					// Tells the completion handler whether the run ended by cancel.
					e.Cancel = worker.CancellationPending;
				}
				finally
				{
					// Cleared even when the loop throws, so the title stops showing progress.
					isConversionRunning = false;
				}
			};
			// ProgressChanged is raised on the thread that started the worker, here the form's, so
			// the progress form can be updated directly.
			worker.ProgressChanged += delegate ( object sender, ProgressChangedEventArgs e )
			{
				ProgressForm.Progress = e.ProgressPercentage;
				// Only end-of-item reports carry an int; the in-item percent reports have no
				// UserState and only move the bar.
				if ( e.UserState is int )
				{
					int i = (int)e.UserState;
					bool failed = errors.ErrorInfos[i] != null;
					// Replaces the current-file entry with a success or error entry, then adds the
					// next file as current, or an empty entry after the last.
					ProgressForm.RemoveLastProcessString ();
					ProgressForm.AddProcessString ( Path.GetFileName ( items[i].FileName ), failed ? FormProgress.CommonIcons.Error : FormProgress.CommonIcons.Success,
						ProgressForm.GetColor ( failed ? ProgressColorKind.Error : ProgressColorKind.Success ) );
					ProgressForm.AddProcessString ( i + 1 < items.Count ? Path.GetFileName ( items[i + 1].FileName ) : "", FormProgress.CommonIcons.Info, ProgressForm.GetColor ( ProgressColorKind.Current ) );
				}
			};
			worker.RunWorkerCompleted += OnConversionCompleted;
			// Kept so a cancel request can reach the running worker.
			conversionWorker = worker;
			SetProgress ( 0 );
			worker.RunWorkerAsync ();
		}

		private void OnConversionCancelRequested ( object sender, EventArgs e )
		{
			// Both are needed: CancelAsync stops the loop before the next item, and
			// avConverter.Cancel ends the item being converted.
			if ( conversionWorker != null && conversionWorker.IsBusy )
			{
				conversionWorker.CancelAsync ();
				avConverter.Cancel ();
			}
		}

		private ConversionErrors GetConversionErrors ()
		{
			return conversionErrors;
		}

		private long GetVideoFileSize ()
		{
			return videoFileSize;
		}

		private string GetSuccessMessage ()
		{
			return (string)GetConversionCompleteText ();
		}

		private string GetErrorDetailsText ()
		{
			StringBuilder sb = new StringBuilder ();
			// One line per failed item; null slots are items that converted, failed during a
			// cancel, or were never reached.
			foreach ( BasicErrorInfo error in conversionErrors.ErrorInfos )
			{
				if ( error != null )
				{
					sb.AppendFormat ( (string)GetFileIsFailedText (), Path.GetFileName ( error.FileName ), error.Message ).AppendLine ();
				}
			}
			return sb.ToString ();
		}

		private string GetSomeFilesFailedMessage ()
		{
			return (string)GetSomeFilesNotProcessedText () + Environment.NewLine + GetErrorDetailsText ();
		}

		private string GetAllFilesFailedMessage ()
		{
			return (string)GetConversionFailedText () + Environment.NewLine + GetErrorDetailsText ();
		}

		/// <summary>The title shows the percent while converting, and the program's title after.</summary>
		private void ModifyStatusText ()
		{
			if ( isConversionRunning )
			{
				Text = String.Format ( (string)GetConversionProgressText (), ProgressForm.Progress );
				return;
			}
			// Once the run is over the progress timer is turned off as well.
			progressTimer.Enabled = false;
			Text = GetAppTitleWithVersion ();
		}
	}
}
