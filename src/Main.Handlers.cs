/*
 * Handles events for the main window: it edits the file list, opens the preset, options, naming
 * and conversion dialogs, and tells the application extender about state changes. Dropped files
 * are added only if their extension appears in the open-file dialog filter, and then the list
 * state and playlist view are refreshed. The preset and options handlers copy current values into
 * shared property sets, show a modal editor, and keep its results only when it is accepted.
 * Closing the window stores the selected preset index in the properties provider.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using DVDVideoSoft.Controls;
using DVDVideoSoft.Utils;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFx.LocalizableForm;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.PresetEditor;
using Localization;


namespace FreeVideoToApp
{
	public sealed partial class Main : DvsMain
	{
		private void RefreshButtonStates(object sender, EventArgs e)
		{
			if (Log.IsTraceEnabled)
				Log.Trace("closing (license not valid)");
			// Asks the extender to recheck button states, passing no sender or properties.
			appExtender.DoAction(Defs.ACT.CheckButtonsState.ToString(), null, null, null);
		}

		private void OnFilesDragDrop(object sender, DragEventArgs e)
		{
			// GetData returns null when the drop holds no file list, such as dragged text.
			string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
			if (files == null)
				return;
			foreach (string file in files)
			{
				// A folder or a file without an extension has an empty extension, which every
				// filter would contain, so it is passed over.
				if (Path.GetExtension(file) != "" && openFileDialog.Filter.Contains(Path.GetExtension(file).ToLower()))
				{
					// A file that is listed already or can't be read is passed over, and the rest
					// of the drop is still added.
					try
					{
						AddFileToList(file);
					}
					catch (FileAdditionException)
					{
					}
				}
			}

			// Scrolls to the last row so the newly appended files come into view.
			if (fileListView.Items.Count > 0)
				fileListView.EnsureVisible(fileListView.Items.Count - 1);

			FileListState.Refresh();
			updatePlaylistView();
		}

		private void OnFilesDragEnter(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.Copy;
		}

		//----------------------------------------------------------
		//				Button Event Handlers

		private void MoveSelectedFilesUp(object sender, EventArgs e)
		{
			// Items are visited in selection order, so if the first selected item is already the
			// top row the loop stops and nothing moves.
			foreach (ListViewItem item in fileListView.SelectedItems)
			{
				int selIndex = fileListView.Items.IndexOf(item);
				if (selIndex <= 0) break;
				fileListView.Items.Remove(item);
				fileListView.Items.Insert(selIndex - 1, item);
				// Selection is set again so the moved row stays highlighted after it is taken out
				// and inserted.
				item.Selected = true;
			}
			updatePlaylistView();
		}

		private void MoveSelectedFilesDown(object sender, EventArgs e)
		{
			fileListView.BeginUpdate();
			int selCount = fileListView.SelectedIndices.Count;
			// If nothing is selected, or the last selected item is already the final row, nothing
			// moves, so the block keeps its order; EndUpdate must still balance BeginUpdate before
			// returning.
			if (selCount == 0 || fileListView.SelectedIndices[selCount - 1] > fileListView.Items.Count - 2)
			{
				fileListView.EndUpdate();
				return;
			}

			// Going from the lowest selected row upward keeps a block together: with rows 2 and 3
			// selected in [0,1,2,3,4], row 3 swaps with 4 first, then row 2 swaps with 3, giving
			// [0,1,4,2,3].
			for (int selectionIndex = selCount - 1; selectionIndex >= 0; selectionIndex--)
			{
				int rowIndex = fileListView.SelectedIndices[selectionIndex];
				// The rows are cloned because one ListViewItem instance can't sit at two indices
				// of the list at the same time.
				ListViewItem item = fileListView.Items[rowIndex].Clone() as ListViewItem;
				fileListView.Items[rowIndex] = fileListView.Items[rowIndex + 1].Clone() as ListViewItem;
				fileListView.Items[rowIndex + 1] = item;
				fileListView.EndUpdate();
				fileListView.Items[rowIndex].Selected = false;
				fileListView.Items[rowIndex + 1].Focused = true;
				fileListView.Items[rowIndex + 1].Selected = true;
				fileListView.Items[rowIndex + 1].EnsureVisible();
			}
			fileListView.Focus();
		}

		private void EditPresets(object sender, EventArgs e)
		{
			IPresetEditor presetEditor = CreatePresetEditor();
			if (presetEditor == null)
				return;

			// The indices are captured before the dialog, because reloading presets and categories
			// rebuilds both combos.
			int categoryIndex = categoryCombo.SelectedIndex;
			int presetIndex = presetCombo.SelectedIndex;

			formatProps.Set(presetEditor.FormatsKey, GetConverterConfig().SupportedVideoFormats);
			formatProps.Set(presetEditor.CodecsKey, GetConverterConfig().SupportedVideoCodecs);

			if (!(appExtender is DummyExtender) && !formatProps.ContainsKey(presetEditor.ExtenderKey))
				formatProps.Set(presetEditor.ExtenderKey, appExtender);

			formatProps.Set(presetEditor.ExtensionsKey, GetConverterConfig().VideoExtensions);
			presetEditor.PresetCollection = presetCollection;

			// A blank Preset is handed to the editor when no preset is selected.
			Preset selectedPreset = presetCombo.SelectedItem == null ? new Preset() : (presetCombo.SelectedItem as CustomListItem<CustomListItemRow>).Object as Preset;

			Preset editedPreset;
			if (presetEditor.ShowModal(this, formatProps, selectedPreset, out editedPreset))
			{
				presetCollection = presetEditor.PresetCollection;
				presetCollection.Save();
				LoadPresets(categoryCombo.SelectedIndex);

				categoryCombo.Items.Clear();
				foreach (string key in presetCollection.Categories)
				{
					categoryCombo.Items.Add(key);
				}

				// If the saved category index is past the end of the rebuilt list, it falls back
				// to the first category.
				if (categoryIndex >= categoryCombo.Items.Count)
					categoryIndex = 0;

				LoadCategories();
				categoryCombo.SelectedIndex = categoryIndex;

				// The old preset index is restored only if it is still in range; otherwise the
				// first preset is chosen, or none if the list is empty.
				if (presetIndex < presetCombo.Items.Count && presetIndex > 0)
					presetCombo.SelectedIndex = presetIndex;
				else
					presetCombo.SelectedIndex = presetCombo.Items.Count > 0 ? 0 : -1;

				presetCombo.Refresh();
				categoryCombo.Refresh();
			}

			// This check is outside the OK branch, so a preset the editor returns is selected
			// whatever the dialog result.
			if (editedPreset != null)
				SelectPreset(editedPreset);
		}

		//-----------------
		//	Timer Routines

		private void OnProgressTimerTick(Object sender, EventArgs e)
		{
			// Adds each tick's interval in milliseconds; with a 100 ms interval and a limit of
			// 1000, the status text changes from the 11th tick on, since the counter is not reset
			// here.
			progressCount += ((Timer)sender).Interval;
			if (progressCount > progressLimit)
			{
				ModifyStatusText();
			}
		}

		private void EditOptions(object sender, EventArgs e)
		{
			if (Log.IsDebugEnabled)
				Log.Debug(ResourceLoader.DecryptString(4152));

			string iTunesPlaylistEnabled = propman[iTunesPlaylistEnabled_PN];
			// iTunes is looked up only when the stored playlist setting is non-empty and differs
			// from both excluded values; in every other case it is reported as not installed.
			if (!String.IsNullOrEmpty(iTunesPlaylistEnabled)
				&& iTunesPlaylistEnabled != ResourceLoader.DecryptString(4200)
				&& iTunesPlaylistEnabled != ResourceLoader.DecryptString(4214))
				optionProps.Set(OptionsForm.ITunesInstalled_PN, ReadITunesInstalled());
			else
				optionProps.Set(OptionsForm.ITunesInstalled_PN, false);

			optionProps.Set(Defs.PN.AvailableThemes.ToString(), availableThemes);
			optionProps.Set(Defs.PN.CurrentTheme.ToString(), themeLoader != null ? themeLoader.Name : "");
			optionProps.Set(Defs.PN.CurrentCulture.ToString(), locMgr.CurrentCulture);
			optionProps.Set(Defs.PN.VersionStr.ToString(), versionStr);

			GetOptionsForm();

			if (Log.IsTraceEnabled)
				Log.Trace(ResourceLoader.DecryptString(4220));
			// The extender is notified before the dialog opens and again afterwards; the second
			// notice is sent even when the dialog is cancelled.
			appExtender.DoAction(Defs.ACT.BeforeConfigurationChanged.ToString(), this, propsProvider, null);

			if (GetOptionsForm().ShowModal(optionProps) == DialogResult.OK)
			{
				((IPropsSaveToHelper)optionProps).SaveTo(new RegistryPropsWriter(appRegKey));
			}

			if (Log.IsTraceEnabled)
				Log.Trace("configuration changed");
			appExtender.DoAction(Defs.ACT.ConfigurationChanged.ToString(), this, propsProvider, null);

			if (Log.IsDebugEnabled)
				Log.Debug(ResourceLoader.DecryptString(4420));
		}

		private void EditNamingFormat(object sender, EventArgs e)
		{
			// The naming mask dialog receives the current preset's extension before it opens.
			GetNamingFormatButton().Extension = GetPresetExtension();
			LabelMaskHelper.ShowLabelMaskDlg(GetNamingFormatButton(), this);
		}

		private void ShowConversionDialog(object sender, EventArgs e)
		{
			IList<ConversionItem> items = CreateConversionItems(true);
			// Conversion settings are applied to the selected files only when the dialog is
			// accepted.
			if (GetConversionDialog().ShowModal(this, items))
				ApplyItemsToSelection(items);
		}

		private void OnFormShownEmpty(object sender, EventArgs e)
		{
		}

		private void OnMainClosing(object sender, CancelEventArgs e)
		{
			// Saves -1 when no preset is selected.
			propsProvider.Set(LastPresetIndex_PN, presetCombo.SelectedIndex);
		}
	}
}
