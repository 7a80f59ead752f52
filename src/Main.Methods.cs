using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using DVDVideoSoft.AppFx.LocalizableForm;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Utils;
using Localization;

namespace FreeVideoToApp
{
    public sealed partial class Main
    {
        #region Events

        /// <summary>
        /// Shows the multi-select open dialog, passes each chosen path to AddFileToList and
        /// collects per-file failures into one message, so one bad file does not stop the rest.
        /// Even when the dialog is cancelled, the list is re-enabled, its last item is selected if
        /// there is one, and ItemsChanged is raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddFilesFromDialog(object sender, EventArgs e)
        {
            openFileDialog.Multiselect = true;
            openFileDialog.RestoreDirectory = true;

            var errorMessage = new StringBuilder();

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                UseWaitCursor = true;
                Refresh();
                Cursor.Current = Cursors.WaitCursor;

                // The list is disabled while the batch is added if the total would pass ten items.
                // For example, 4 picked with 7 already listed gives 11. It is re-enabled after the
                // loop in every case.
                if (openFileDialog.FileNames.Length > 10 || openFileDialog.FileNames.Length + fileListView.Items.Count > 10)
                {
                    fileListView.Enabled = false;
                }

                for (var i = 0; i < openFileDialog.FileNames.Length; i++)
                {
                    var fileLocation = openFileDialog.FileNames[i];

                    try
                    {
                        AddFileToList(fileLocation);
                    }
                    catch (FileAdditionException fe)
                    {
                        // An AlreadyExist failure gets an extra string appended to its entry.
                        // Every other FileAdditionException kind adds only the file name to the
                        // message and is written to the error log.
                        errorMessage.AppendFormat(ResourceLoader.DecryptString(3478), Path.GetFileName(fileLocation));

                        switch (fe.ErrorType)
                        {
                            case FileAdditionException.ErrorTypeEnum.AlreadyExist:
                                errorMessage.Append(ResourceLoader.DecryptString(3490));
                                break;
                            default:
                                if (Log.IsErrorEnabled)
                                {
                                    Log.Error(string.Concat(ResourceLoader.DecryptString(3538), fe.ToString()));
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other exception also adds the file name to the message, and the full
                        // path is logged together with the exception.
                        errorMessage.AppendFormat(ResourceLoader.DecryptString(3588), Path.GetFileName(fileLocation));

                        if (Log.IsErrorEnabled)
                        {
                            Log.Error(string.Concat(ResourceLoader.DecryptString(3600), fileLocation, ResourceLoader.DecryptString(3634), ex.ToString()));
                        }
                    }
                }
            }

            fileListView.Enabled = true;

            // After adding, the last item becomes the only selection, gets focus and is scrolled
            // into view.
            if (fileListView.Items.Count > 0)
            {
                fileListView.SelectedItems.Clear();
                fileListView.Items[fileListView.Items.Count - 1].Selected = true;
                fileListView.Focus();
                fileListView.Items[fileListView.Items.Count - 1].Focused = true;
                fileListView.EnsureVisible(fileListView.Items.Count - 1);
                FileListState.Hide();
            }

            Cursor.Current = Cursors.Default;
            UseWaitCursor = false;

            // All collected errors are shown in a single box after the loop, behind a newline and
            // a header string.
            if (errorMessage.Length > 0)
            {
                MessageBox.Show(this,
                    string.Concat(Environment.NewLine, ResourceLoader.DecryptString(3644), errorMessage.ToString()),
                    ResourceLoader.DecryptString(3652),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
            }

            if (Log.IsTraceEnabled)
            {
                Log.Trace(ResourceLoader.DecryptString(3670));
            }

            // Listeners on appExtender are told the items changed, even if the dialog was
            // cancelled or nothing was added.
            appExtender.DoAction(Defs.ACT.ItemsChanged.ToString(), this, null, null);
        }

        /// <summary>
        /// Removes every selected item between BeginUpdate and EndUpdate, then moves the selection
        /// to a nearby item. The early return has to call EndUpdate itself, because BeginUpdate has
        /// already run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveSelectedFiles(object sender, EventArgs e)
        {
            fileListView.BeginUpdate();

            int selectedCount = fileListView.SelectedItems.Count;
            if (selectedCount < 1)
            {
                fileListView.EndUpdate();
                return;
            }

            // Index of the first selected item, kept so the selection can land on the item that
            // moves into its place.
            int index = fileListView.SelectedItems[0].Index;

            // SelectedItems shrinks with each removal, so element 0 is read selectedCount times
            // instead of indexing by i. If that item's Name equals audioPlayer.FileName, the play
            // menu handler runs before removal.
            for (int i = 0; i < selectedCount; i++)
            {
                if (string.Equals(audioPlayer.FileName, fileListView.SelectedItems[0].Name))
                {
                    OnPlayMenuItemClick(playMenuItem, new EventArgs());
                }

                fileListView.SelectedItems[0].Remove();
            }

            // A surviving focused item is reselected. Otherwise the saved index is clamped to the
            // last item. For example, removing items 3 and 4 of five leaves a count of 3, so index
            // 3 becomes 2.
            if (fileListView.Focused && fileListView.FocusedItem != null)
            {
                fileListView.FocusedItem.Selected = true;
                fileListView.FocusedItem.EnsureVisible();
            }
            else if (fileListView.Items.Count != 0)
            {
                if (index >= fileListView.Items.Count)
                {
                    index = fileListView.Items.Count - 1;
                }

                fileListView.Items[index].Focused = true;
                fileListView.Items[index].Selected = true;
            }

            fileListView.Focus();
            fileListView.EndUpdate();
            FileListState.Hide();

            // Recomputes itemIndex and the selection info for the new selection.
            UpdateSelectedIndex();

            if (Log.IsTraceEnabled)
            {
                Log.Trace(ResourceLoader.DecryptString(3742));
            }

            appExtender.DoAction(Defs.ACT.ItemsChanged.ToString(), this, null, null);
        }

        /// <summary>
        /// The timer fires once: it is stopped and disposed on its first tick, so a later refresh
        /// needs a new timer. If the player is open, it is closed and the play menu text is
        /// rebuilt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            refreshTimer.Stop();
            refreshTimer.Dispose();

            fileListView.Refresh(false);

            if (audioPlayer.IsOpen)
            {
                audioPlayer.Close();
                playMenuItem.Text = GetPlayMenuText();
            }
        }

        /// <summary>
        /// Does nothing when GetSingleSelectedItem returns null. The menu item's Tag holds the
        /// track id as a boxed int. Only the clicked item is checked here; other items are left
        /// unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyAudioTrackSelection(object sender, EventArgs e)
        {
            ConversionItem item = GetSingleSelectedItem();
            if (item == null)
            {
                return;
            }

            int trackId = (int)(sender as ToolStripMenuItem).Tag;
            ConversionInfo currentInfo = (ConversionInfo)item.Info;
            // Writes the clicked track's id into the first slot; SelectedAudioTrackIds must
            // already have at least one element.
            currentInfo.SelectedAudioTrackIds[0] = trackId;

            (sender as ToolStripMenuItem).Checked = true;
        }

        /// <summary>
        /// Clears every item, hides the list state and, through UpdateSelectedIndex, sets itemIndex
        /// back to -1. It does not raise ItemsChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetListView(object sender, EventArgs e)
        {
            fileListView.Items.Clear();
            FileListState.Hide();
            UpdateSelectedIndex();
        }

        /// <summary>
        /// Builds one formatted entry per item from its Name, the same value compared with
        /// audioPlayer.FileName, and writes the whole text in one call. StreamWriter(path) replaces
        /// any existing file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveListToFile(object sender, EventArgs e)
        {
            if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                int count = fileListView.Items.Count;
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < count; i++)
                {
                    sb.AppendFormat(ResourceLoader.DecryptString(3814), fileListView.Items[i].Name);
                }

                StreamWriter sw = new StreamWriter(saveFileDialog.FileName);
                sw.Write(sb.ToString());
                sw.Close();
            }
        }

        /// <summary>
        /// Replaces the current list, which is cleared before reading. Lines are read as paths
        /// until end of file or the first empty line, so entries after a blank line are not loaded.
        /// Failures are collected as in AddFilesFromDialog, but no selection update or ItemsChanged
        /// follows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadPlaylistFromFile(object sender, EventArgs e)
        {
            if (openPlaylistDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            ResetListView(sender, e);

            StringBuilder errorMessage = new StringBuilder();
            TextReader sr = new StreamReader(openPlaylistDialog.FileName);

            while (true)
            {
                string filename = sr.ReadLine();
                if (string.IsNullOrEmpty(filename))
                {
                    break;
                }

                try
                {
                    AddFileToList(filename);
                }
                catch (FileAdditionException fe)
                {
                    errorMessage.AppendFormat(ResourceLoader.DecryptString(3828), Path.GetFileName(filename));

                    switch (fe.ErrorType)
                    {
                        case FileAdditionException.ErrorTypeEnum.AlreadyExist:
                            errorMessage.Append(ResourceLoader.DecryptString(3840));
                            break;
                        default:
                            if (Log.IsErrorEnabled)
                            {
                                Log.Error(string.Concat(ResourceLoader.DecryptString(3890), fe.ToString()));
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    errorMessage.AppendFormat(ResourceLoader.DecryptString(3828), Path.GetFileName(filename));

                    if (Log.IsErrorEnabled)
                    {
                        Log.Error(string.Concat(ResourceLoader.DecryptString(3890), ex.ToString()));
                    }
                }
            }

            sr.Close();

            // Shows the collected errors with Application.ProductName as the caption.
            if (errorMessage.Length > 0)
            {
                MessageBox.Show(
                    string.Concat(Environment.NewLine, ResourceLoader.DecryptString(3940), errorMessage.ToString()),
                    Application.ProductName);
            }
        }

        /// <summary>
        /// Validates and commits the typed output folder. Tag works as an edit flag:
        /// OnOutputFolderKeyDown sets it to true, and it is cleared when the text is reverted or
        /// saved. The first IsPathRooted result is discarded. Only its ArgumentException matters
        /// here, and that reverts the box to the last saved folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyOutputFolder(object sender, EventArgs e)
        {
            string lastFolder = propsProvider.GetString(LastOutputFolder_PN);

            try
            {
                Path.IsPathRooted(outputFolderBox.Text);
            }
            catch (ArgumentException ex)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error(string.Concat(ResourceLoader.DecryptString(3946), ex.ToString(), ResourceLoader.DecryptString(4058)));
                }

                outputFolderBox.Text = lastFolder;
                outputFolderBox.Tag = false;
                return;
            }

            // Empty or relative text is also reverted. For example, "out\videos" is not rooted, so
            // it becomes lastFolder, and Tag set to false makes the next check return.
            if (outputFolderBox.Text == "" || !Path.IsPathRooted(outputFolderBox.Text))
            {
                outputFolderBox.Text = lastFolder;
                outputFolderBox.Tag = false;
            }

            // A null Tag (no key pressed yet) or false means there is nothing new to commit.
            if (outputFolderBox.Tag == null || !(bool)outputFolderBox.Tag)
            {
                return;
            }

            // On success, the folder is stored in both the registry and propsProvider, and the
            // flag is cleared. On failure, Tag stays true, and the box falls back to
            // appPersonalProfileDir if that directory exists. That fallback is stored only in
            // propsProvider.
            if (FileUtils.CreateDirectoryWithAlternate(outputFolderBox.Text, appPersonalProfileDir))
            {
                outputFolderBox.Tag = false;
                registry.SetValueSafe(LastOutputFolder_PN, outputFolderBox.Text);
                propsProvider.Set(LastOutputFolder_PN, outputFolderBox.Text);
                return;
            }

            if (Directory.Exists(appPersonalProfileDir))
            {
                propsProvider.Set(LastOutputFolder_PN, appPersonalProfileDir);
                outputFolderBox.Text = appPersonalProfileDir;
            }

            outputFolderBox.Focus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOutputFolderKeyDown(object sender, KeyEventArgs e)
        {
            // Any key except Tab marks the box as edited, so tabbing through it does not start a
            // commit.
            if (e.KeyCode != Keys.Tab)
            {
                outputFolderBox.Tag = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCategorySelectionChanged(object sender, EventArgs e)
        {
            // Presets for the new category are loaded, and its index is stored so it can be
            // restored later.
            LoadPresets((sender as ComboBox).SelectedIndex);
            propsProvider.Set(LastCategoryIndex_PN, (sender as ComboBox).SelectedIndex);
        }
        #endregion // Events

        /// <summary>
        /// itemIndex is -1 unless exactly one item is selected, in which case it is that item's
        /// index; two selected items give -1. UpdateSelectionInfo runs on every call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSelectedIndex()
        {
            itemIndex = -1;

            if (fileListView.Items.Count != 0 && fileListView.SelectedItems.Count == 1)
            {
                itemIndex = fileListView.SelectedItems[0].Index;
            }

            UpdateSelectionInfo();
        }
    }
}
