/*
 * Keeps the main form's layout in place across theme, DPI and content changes. Init records the
 * starting widths and locations of the output folder box, the first file list column and the
 * preset combo, and later adjustments are computed from those recorded values. Because of this,
 * repeated calls do not pile up offsets, and Init must run before any other method. Adjust is the
 * entry point: on a system change it updates the preset combo and the list background, then it
 * always repositions the output folder box, which also applies the DPI tweaks.
 */
using DVDVideoSoft.AppFx;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoUtils;
using System.Windows.Forms;
using System.Drawing;
using DVDVideoSoft.Controls;
using DVDVideoSoft.PresetEditor;

namespace FreeVideoToApp
{
	public sealed partial class Main : DvsMain
	{
		private class LayoutAdjuster: LayoutAdjusterBase
        {
            Main mainForm;
            /// <summary>
            /// Preset combo X captured on the first ArrangeControls call; zero means it is not
            /// captured yet.
            /// </summary>
            int anchorX;
            /// <summary>
            /// Null until the first theme adjustment, so that first call always redraws the
            /// background.
            /// </summary>
            bool? lastThemeEnabled;
			public override void Init(Form form)
            {
                base.Init(form);

                mainForm = form as Main;

                initialDimensions[mainForm.outputFolderBox.Name] =
                    mainForm.outputFolderBox.Width;

                // The column is keyed by its ToString text, so UpdateBackgroundImage must build
                // the key the same way.
                initialDimensions[
                    mainForm.fileListView.Columns[0].ToString()] =
                    mainForm.fileListView.Columns[0].Width;

                initialLocations[mainForm.outputFolderBox.Name]
                    = mainForm.outputFolderBox.Location;

                initialDimensions[mainForm.presetCombo.Name] =
                    mainForm.presetCombo.Width;
            }
			public void RepositionEditor(bool themeActive)
			{
                // Without a theme the box moves up 4 px and grows 4 px wider. For example,
                // recorded (100,50) and width 200 become (100,46) and 204. With a theme it moves
                // right 5 and shrinks 5, giving (105,50) and 195, which keeps the right edge at
                // 300.
                if (!themeActive)
                {
                    mainForm.outputFolderBox.Location =
                        new Point(
                            initialLocations[mainForm.outputFolderBox.Name].X,
                            initialLocations[mainForm.outputFolderBox.Name].Y -
                            4);

                    mainForm.outputFolderBox.Width =
                        initialDimensions[mainForm.outputFolderBox.Name] + 4;
                }
                else
				{
                    mainForm.outputFolderBox.Location =
                        new Point(
                            initialLocations[mainForm.outputFolderBox.Name].X + 5,
                            initialLocations[mainForm.outputFolderBox.Name].Y
                            );

                    mainForm.outputFolderBox.Width =
                        initialDimensions[mainForm.outputFolderBox.Name] - 5;
				}

                // DPI tweaks run after every reposition.
                AdjustOnDpiChange();
			}
			protected override void AdjustOnThemeChange(bool themeActive)
			{
                // The background is redrawn on the first call and whenever the theme state differs
                // from the one of the previous call.
                if(themeActive != lastThemeEnabled)
                {
				    if(themeActive)
				    {
					    // The list's background is the part of the form image underneath it, which
					    // makes the list look transparent.
					    mainForm.fileListView.SetBackground(
						    GraphicsUtils.GetBitmapClip(
                        	    (Bitmap)mainForm.BackgroundImage,
                        	    mainForm.fileListView.Location.X,
                        	    mainForm.fileListView.Location.Y,
                        	    mainForm.fileListView.Width,
                        	    mainForm.fileListView.Height));
				    }
                    else
                    {
                        // Without a theme the clip starts 2 px further left.
                        mainForm.fileListView.SetBackground(
                	        GraphicsUtils.GetBitmapClip(
                    	        (Bitmap)mainForm.BackgroundImage,
                    	        mainForm.fileListView.Location.X - 2,
                    	        mainForm.fileListView.Location.Y,
                    	        mainForm.fileListView.Width,
                    	        mainForm.fileListView.Height));

				        // With no form image, Refresh forces the list to repaint anyway.
				        if(mainForm.BackgroundImage == null)
                            mainForm.fileListView.Refresh();
                    }
                }

                lastThemeEnabled = themeActive;
			}
			protected override void AdjustOnDpiChange()
			{
    			// Only above the default 96 DPI. The start button's bottom is set one pixel below
    			// the category combo's bottom. For example, combo Top 10 and Height 30 with button
    			// Top 12 give a height of 29 and a bottom of 41.
    			if(mainForm.dpiX > 96f)
                {
                	mainForm.startButton.Height =
                           (mainForm.categoryCombo.Top +
                            mainForm.categoryCombo.Height -
                            mainForm.startButton.Top) + 1;

                    mainForm.presetCombo.PreciseHeight = 34;
                }
            }
			public override void Adjust(bool themeActive, bool systemChanged)
			{
                if (systemChanged)
                {
                    mainForm.presetCombo.OnSystemThemeChanged(
                        mainForm.visualStylesEnabled);

				    AdjustOnThemeChange(themeActive);
                }

                RepositionEditor(themeActive);
			}
            public void UpdateBackgroundImage()
            {
                Rectangle bounds;

                // Content height is estimated as the first row's height times the item count. For
                // example, 20 rows of 17 px give 340, which exceeds a 300 px list, so background
                // drawing turns off and the column narrows by 22. An empty or short list restores
                // both.
                if (mainForm.fileListView.Items.Count > 0)
                {
                    bounds = mainForm.fileListView.Items[0].Bounds;

                    if (bounds.Height *
                        mainForm.fileListView.Items.Count >
                        mainForm.fileListView.Height)
                    {
                        mainForm.fileListView.DrawBackgroundImage = false;

                        mainForm.fileListView.Columns[0].Width =
                            initialDimensions[
                            mainForm.fileListView.Columns[0].ToString()] - 22;

                        return;
                    }
                }

                mainForm.fileListView.DrawBackgroundImage = true;

                mainForm.fileListView.Columns[0].Width =
                    initialDimensions[
                    mainForm.fileListView.Columns[0].ToString()];
            }
			public void ArrangeControls(bool hideCategory)
			{
                // Moving the combo to the anchor X and shrinking its width by the same shift keeps
                // its right edge fixed. For example, anchor 120 and current X 100 give a shift of
                // 20.
                if(anchorX == 0)
                    anchorX = mainForm.presetCombo.Location.X;

                int iWidth = anchorX - mainForm.presetCombo.Location.X;

                mainForm.presetCombo.Location =
                    new Point(anchorX, mainForm.presetCombo.Location.Y);

                mainForm.presetCombo.Size =
                    new Size(mainForm.presetCombo.Size.Width - iWidth,
                                mainForm.presetCombo.Size.Height);

                // A recorded width of zero is replaced with the current width.
                if(initialDimensions[mainForm.presetCombo.Name] == 0)
                    initialDimensions[mainForm.presetCombo.Name] =
                        mainForm.presetCombo.Width;

                if(!hideCategory)
                    return;

                mainForm.categoryLabel.Visible = false;
                mainForm.categoryCombo.Visible = false;

                // The preset combo takes over the hidden category combo's space. For example,
                // width 150, preset X 120 and category X 40 give width 230 at X 40, so the right
                // edge stays put.
                mainForm.presetCombo.Width =
                    initialDimensions[mainForm.presetCombo.Name] +
                     (mainForm.presetCombo.Location.X -
                      mainForm.categoryCombo.Location.X);

                mainForm.presetCombo.Location =
                new Point(mainForm.categoryCombo.Location.X,
                    mainForm.presetCombo.Location.Y);
            }
        }
	}
}
