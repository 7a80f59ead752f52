/*
 * Builds and manages the conversion items stored in the Tag of each file list row on the main
 * form. AddFileToList probes a file with avConverter, reads its tags and adds a row carrying a
 * ConversionItem. When conversion starts, OnStartConversion first lets appExtender take over the
 * action. Otherwise CreateConversionItems gives every row an output path under OutDir with the
 * selected preset's extension. Each name is kept unique against files on disk and against names
 * given out earlier in the batch, and the list is then passed to ConvertItems and the progress
 * form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFx.LocalizableForm;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoUtils;

namespace FreeVideoToApp
{
    public sealed partial class Main : DvsMain
    {
        /// <summary>
        /// Returns null when nothing is selected; otherwise the preset is taken from the Object of
        /// the combo's selected list item.
        /// </summary>
        private Preset GetSelectedPreset()
        {
            if (presetCombo.SelectedItem == null)
            {
                return null;
            }

            return (presetCombo.SelectedItem as CustomListItem<CustomListItemRow>).Object as Preset;
        }

        /// <summary>
        /// Changes the passed item in place and returns that same item. The name comes only from
        /// the source file name, passed through avConverter.MakeName and FileUtils.MakeSafeName.
        /// OutDir is joined by plain concatenation, so it must end with a separator for the file to
        /// land inside the folder.
        /// </summary>
        private ConversionItem BuildOutFileName(ConversionItem conversionItem)
        {
            conversionItem.OutFileName = OutDir + FileUtils.MakeSafeName(avConverter.MakeName(Path.GetFileName(conversionItem.FileName), true));

            return conversionItem;
        }

        /// <summary>
        /// When selected is true, index counts into SelectedItems; otherwise it counts into Items.
        /// addedNames holds the extensionless names already given out in this batch. The returned
        /// item is the row's own ConversionItem, changed in place.
        /// </summary>
        private ConversionItem GetOutputItem(int index, string extension, bool selected, List<string> addedNames)
        {
            ConversionItem item;
            if (selected)
            {
                item = (ConversionItem)fileListView.SelectedItems[index].Tag;
            }
            else
            {
                item = (ConversionItem)fileListView.Items[index].Tag;
            }
            
            this.BuildOutFileName(item);

            if (File.Exists(item.OutFileName))
            {
                item.OutFileName = FileUtils.AppendIndexToFileName(item.OutFileName);
            }

            String newFileName = Path.GetFileNameWithoutExtension(item.OutFileName);

            // The batch check runs after the disk check, so a name that was changed because it
            // exists on disk is also tested against the names given out earlier in this batch.
            // The check ignores case, as the file system does, and repeats until the name is free.
            while (addedNames.Exists(name => String.Compare(name, newFileName, true) == 0))
            {
                // The name is rebuilt from the directory, the indexed stem and the current
                // extension, joined with a backslash. For example, if addedNames holds "Clip" and
                // the new stem is "clip", the stems match ignoring case, so the stem is indexed
                // and tested again.
                item.OutFileName = Path.GetDirectoryName(item.OutFileName) + "\\" + FileUtils.AppendIndexToFileName(newFileName) + Path.GetExtension(item.OutFileName);
                newFileName = Path.GetFileNameWithoutExtension(item.OutFileName);
            }
            
            // The extension is compared ignoring case and replaced only when it differs.
            // addedNames stores stems only, so this change does not affect the batch comparison.
            if (Path.GetExtension(item.OutFileName).ToLower() != extension.ToLower())
            {
                item.OutFileName = Path.ChangeExtension(item.OutFileName, extension);
            }

            return item;
        }

        /// <summary>
        /// Writes items back to the selected rows by position. items needs at least as many entries
        /// as there are selected rows, in selection order, as CreateConversionItems(true) produces
        /// them.
        /// </summary>
        private void ApplyItemsToSelection(IList<ConversionItem> items)
        {
            for (int i = 0; i < fileListView.SelectedItems.Count; ++i)
            {
                fileListView.SelectedItems[i].Tag = items[i];
            }
        }

        /// <summary>
        /// Expects a preset to be selected, because preset.Extension is read for every row. Each
        /// new stem is added to addedNames right after its item is built, so later rows avoid it.
        /// With no rows, the result is an empty list.
        /// </summary>
        private IList<ConversionItem> CreateConversionItems(bool selected)
        {
            List<ConversionItem> items = new List<ConversionItem>();

            Preset preset = GetSelectedPreset();

            List<string> addedNames = new List<string>();


            if (selected)
            {                
                for (int i = 0; i < fileListView.SelectedItems.Count; i++)
                {
                    items.Add(this.GetOutputItem(i, preset.Extension, selected, addedNames));
                    addedNames.Add(Path.GetFileNameWithoutExtension(items[i].OutFileName));
                }
            }
            else
            {
                for (int i = 0; i < fileListView.Items.Count; i++)
                {
                    items.Add(this.GetOutputItem(i, preset.Extension, selected, addedNames));
                    addedNames.Add(Path.GetFileNameWithoutExtension(items[i].OutFileName));
                }
            }

            return items;
        }

        /// <summary>
        /// Rejects a path already in the list, compared ignoring case, before the file is opened.
        /// All reads from avConverter happen between Open and Close. Tags are read afterwards,
        /// straight from the file.
        /// </summary>
        public void AddFileToList(string fileName)
        {
            foreach (ListViewItem existingItem in fileListView.Items)
            {
                if (String.Compare(((ConversionItem)existingItem.Tag).FileName, fileName, true) == 0)
                {
                    throw new FileAdditionException("", FileAdditionException.ErrorTypeEnum.AlreadyExist);
                }
            }

            avConverter.Open(fileName);

            double duration = avConverter.Duration;

            ConversionInfo additionalInfo;
            
            BasicInfo tags;

            string durationText;

            ListViewItem item;

            additionalInfo = new ConversionInfo();

            try
            {
                // A failure is only logged. The item is still added with the track id left as
                // ConversionInfo set it.
                additionalInfo.SelectedVideoTrackId = avConverter.FirstVideoTrackIndex;
            }
            catch (Exception ex)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("FirstVideoTrackIndex: " + ex.ToString());
                }
            }

            try
            {
                additionalInfo.Duration = avConverter.Duration;

                additionalInfo.OriginalFrameRate = avConverter.OriginalFrameRate;
            }
            catch (Exception ex)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("IsVideoAvailable: " + ex.ToString());
                }
            }

            // A duration of -1 shows a placeholder. Otherwise seconds become ticks and the first
            // eight characters of the TimeSpan text are kept. For example, 3725.5 seconds gives
            // "01:02:05.5000000", which is cut to "01:02:05".
            if (duration == -1)
            {
                durationText = "--:--:--";
            }
            else
            {
                durationText = new TimeSpan((long)(duration * TimeSpan.TicksPerSecond)).ToString().Substring(0, 8);
            }

            // The extension is set while the file is still open, before the audio tracks are read.
            // GetPresetExtension returns "" when no preset is selected.
            avConverter.Extension = GetPresetExtension();

            TrackSet audioTracks = avConverter.GetAudioTracks();

            avConverter.Close();

            // With no audio tracks the selected id list is emptied. Otherwise its first entry is
            // set to 0.
            if (audioTracks.Tracks.Count <= 0)
            {
                additionalInfo.SelectedAudioTrackIds.Clear();
            }
            else
            {
                additionalInfo.SelectedAudioTrackIds[0] = 0;
            }

            tags = null;

            // Tags are read only when OutFileNameProvider is set and VideoDefs reports the format
            // as taggable. A failure is logged and leaves the tag fields untouched.
            try
            {
                if (OutFileNameProvider != null)
                {
                    if (VideoDefs.IsTaggableFormat(fileName))
                    {
                        tags = OutFileNameProvider.Read(fileName);

                        if (tags != null)
                        {
                            additionalInfo.TagAlbum = tags.TagAlbum;
                            additionalInfo.TagArtist = tags.TagArtist;
                            additionalInfo.TagArtWork = tags.TagArtWork;
                            additionalInfo.TagComment = tags.TagComment;
                            additionalInfo.TagGenreName = tags.TagGenreName;
                            additionalInfo.TagTitle = tags.TagTitle;
                            additionalInfo.TagTrack = tags.TagTrack;
                            additionalInfo.TagYear = tags.TagYear;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Read tags: " + ex.ToString());
                }
            }

            // The row is added only once everything it carries has been read, so a failure above
            // leaves no row without its item.
            item = fileListView.Items.Add(fileName);

            item.Name = fileName;

            item.SubItems.Add(durationText);

            item.Tag = new ConversionItem(fileName, Path.GetFileName(fileName), additionalInfo, audioTracks);

            // itemIndex records the index of the row added most recently.
            itemIndex = item.Index;

            if (Log.IsTraceEnabled)
            {
                Log.Trace("Get audio tracks");
            }

            // The extension is notified only after the row and its item are in the list.
            appExtender.DoAction(Defs.ACT.AddItem.ToString(), this, null, null);
        }

        /// <summary>
        /// The result of CheckITunesInstalled is cached after the first call. If it throws, the
        /// cached value is false and it is not tried again.
        /// </summary>
        private bool ReadITunesInstalled()
        {
            if (iTunesInstalled == null)
            {
                iTunesInstalled = false;

                try
                {
                    iTunesInstalled = CheckITunesInstalled();
                }
                catch
                {
                }
            }

            return (bool)iTunesInstalled;
        }

        /// <summary>
        /// Returns "" when no preset is selected, so AddFileToList can run without a preset.
        /// </summary>
        private string GetPresetExtension()
        {
            Preset preset = GetSelectedPreset();

            if (preset != null)
            {
                return preset.Extension;
            }

            return "";
        }     

        /// <summary>
        /// Returns null unless exactly one row is selected.
        /// </summary>
        private ConversionItem GetSingleSelectedItem()
        {
            if (fileListView.SelectedItems.Count == 1)
            {
                return (ConversionItem)fileListView.SelectedItems[0].Tag;
            }

            return null;
        }        

        /// <summary>
        /// First looks for the preset among the combo's current entries. If it is not there but is
        /// in presetCollection, the category combo is switched to the preset's category and the
        /// combo is searched again. A preset found in neither leaves the selection unchanged.
        /// </summary>
        private void SelectPreset(Preset preset)
        {
            int index = this.presetCombo.IndexOf(preset);

            if (index == -1)
            {
                index = presetCollection.Presets.IndexOf(preset);

                if (index == -1)
                {
                    return;
                }

                this.categoryCombo.SelectedIndex = FindCategoryIndex(preset.Category);
                index = this.presetCombo.IndexOf(preset);
            }

            this.presetCombo.SelectedIndex = index;

            this.presetCombo.Refresh();
        }

        /// <summary>
        /// Only an OK result changes the box; its Tag is then set to true.
        /// </summary>
        private void OnBrowseClick(object sender, EventArgs e)
        {
            if (folderDialog.ShowDialog() == DialogResult.OK)
            {
                outputFolderBox.Text = folderDialog.SelectedPath;
                outputFolderBox.Tag = true;
                outputFolderBox.Focus();
            }
        }

        /// <summary>
        /// The folder is prepared before it is opened.
        /// </summary>
        private void OnOpenFolderClick(object sender, EventArgs e)
        {
            string outputPath = OutDir;

            PrepareOutputDirectory(outputPath);

            FileUtils.OpenDirectory(outputPath);
        }

        /// <summary>
        /// Items are built from all rows, not only the selected ones. DisplayMode is first set from
        /// the selected row count and then set again from the item count. The second setting is the
        /// one in force when conversion starts.
        /// </summary>
        private void OnStartConversion(object sender, EventArgs e)
        {
            object showProgressForm;
            StringBuilder message;

            if (Log.IsTraceEnabled)
            {
                Log.Trace("OnBeforeConvert");
            }

            if (Log.IsTraceEnabled)
            {
                Log.Trace("OnMainAction");
            }

            showProgressForm = appExtender.DoAction(Defs.ACT.OnMainAction.ToString(), this, GetSelectedPreset(), null);

            // A true result from the extension ends the handler before anything is prepared or
            // converted.
            if ((showProgressForm != null) && ((bool)showProgressForm))
            {
                if (Log.IsInfoEnabled)
                {
                    Log.Info("ShowProgressForm");
                }

                return;
            }

            PrepareOutputDirectory(OutDir);

            ProgressForm.DisplayMode = (fileListView.SelectedItems.Count > 1) ? ProgressDisplayMode.ProgressDetailed : ProgressDisplayMode.ProgressSimple;

            conversionItems = CreateConversionItems(false);

            message = new StringBuilder();

            if (Log.IsDebugEnabled)
            {
                Log.Debug("GetConversionItems");
            }

            foreach (ConversionItem item in conversionItems)
            {
                TrackSet trackSet;

                message.Remove(0, message.Length);

                message.AppendFormat("in: {0} out: {1}", item.FileName, item.OutFileName);

                trackSet = item.TrackSet as TrackSet;

                // The track count is logged only when it is not exactly one, that is, when it is
                // zero or more than one.
                if ((trackSet != null) && ((trackSet.Tracks.Count > 1) || (trackSet.Tracks.Count == 0)))
                {
                    message.AppendFormat(", TrackCount: {0}", trackSet.Tracks.Count);
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug(message.ToString());
                }
            }

            if (Log.IsTraceEnabled)
            {
                Log.Trace("DoMainAction");
            }

            // The extension receives the same list object that ConvertItems converts next.
            appExtender.DoAction(Defs.ACT.OnCreateConversionItems.ToString(), this, conversionItems, null);

            ProgressForm.DisplayMode = (conversionItems.Count > 1) ? ProgressDisplayMode.ProgressDetailed : ProgressDisplayMode.ProgressSimple;

            ConvertItems(conversionItems);

            ProgressForm.ShowProgressForm(OutDir);

            // The field holds the items only for the duration of this handler.
            conversionItems = null;
        }
    }
}
