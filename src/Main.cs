/*
 * Part of the main form that reports the end of a background conversion and fills the category and
 * preset drop-downs. OnConversionCompleted counts the non-null error entries and uses that count
 * to pick the finish sound and log message. It then notifies the app extender and either shuts the
 * machine down or writes a result line into the progress dialog. Category names in categoryCombo
 * are looked up in resourceManager and fall back to the raw key, so FindCategoryIndex translates a
 * key the same way before searching. InitializeForm fills the categories, hooks the selection
 * handler, then calls LoadCategories to refill the list and restore a selection.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Reflection;
using System.Diagnostics;
using System.Text;

using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.PresetEditor;

using DVDVideoSoft.Utils;

using Localization;

namespace FreeVideoToApp
{
	public sealed partial class Main : DvsMain
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnConversionCompleted ( object sender, RunWorkerCompletedEventArgs e )
		{
			if ( Log.IsTraceEnabled )
			{
				Log.Trace ( ResourceLoader.DecryptString ( 1004 ) );
			}
			progressDialog.RemoveLastProcessString ();
			Text = GetAppTitleWithVersion ();
			// A cancelled run clears the dialog and suppresses the offer screen; no sound,
			// extender action or result line follows.
			if ( e.Cancelled )
			{
				GetProgressDialog ().HideAndClear ();
				showOfferScreen = false;
				return;
			}
			showOfferScreen = true;
			// Only non-null entries count as failed files, and cnt drives the sound, the message
			// and the result line chosen below.
			int cnt = 0;
			foreach ( BasicErrorInfo error in GetConversionErrors ().ErrorInfos )
			{
				if ( error != null )
				{
					cnt++;
				}
			}
			StringBuilder sb = new StringBuilder ();
			Functions.FinishSound fs;
			if ( cnt <= 0 )
			{
				fs = Functions.FinishSound.Success;
				sb.Append ( GetSuccessMessage () );
				if ( Log.IsInfoEnabled )
				{
					Log.Info ( sb.ToString () );
				}
			}
			else
			{
				fs = Functions.FinishSound.Stopped;
				// The format string receives the failure count and the error details text.
				sb.AppendFormat ( ResourceLoader.DecryptString ( 1050 ), cnt.ToString (), GetErrorDetailsText () );
				if ( Log.IsErrorEnabled )
				{
					Log.Error ( sb.ToString () );
				}
			}
			Functions.PlayFinishSound ( fs );
			if ( Log.IsTraceEnabled )
			{
				Log.Trace ( ResourceLoader.DecryptString ( 1142 ) );
			}
			// The selected preset's width and height are passed to the extender as a Point.
			appExtender.DoAction ( Defs.ACT.OnAllItemsComplete.ToString (), null, new Point ( GetSelectedPreset ().VideoWidth, GetSelectedPreset ().VideoHeight ), null );
			if ( Log.IsTraceEnabled )
			{
				Log.Trace ( ResourceLoader.DecryptString ( 1232 ) );
			}
			appExtender.DoAction ( Defs.ACT.PostConvert.ToString (), this, GetVideoFileSize (), cnt );
			// When the shutdown option is 1, the dialog is hidden and shutdown is requested before
			// any result line is added, and the progress count restarts toward 50.
			if ( optionProps.Get ( OptionsForm.ConvertShutdown_PN, 0 ) == 1 )
			{
				GetProgressDialog ().HideAndClear ();
				if ( Log.IsTraceEnabled )
				{
					Log.Trace ( ResourceLoader.DecryptString ( 1308 ) );
				}
				Functions.Shutdown ( false, true );
				SetProgress ( 50 );
				return;
			}
			if ( cnt == 0 )
			{
				GetProgressDialog ().AddProcessString ( new ProcessingString ( ProcessingString.StringKind.Success ) );
			}
			else if ( cnt >= fileListView.Items.Count )
			{
				// Reached when failures are at least the number of listed files, e.g. 3 errors for
				// 3 items; 1 error among 3 items falls to the partial-failure line below.
				GetProgressDialog ().AddProcessString ( GetAllFilesFailedMessage ()
					, FormProgress.CommonIcons.Error
					, GetProgressDialog ().GetColor ( ProgressColorKind.Error ) );
			}
			else
			{
				GetProgressDialog ().AddProcessString ( GetSomeFilesFailedMessage ()
					, FormProgress.CommonIcons.Info
					, GetProgressDialog ().GetColor ( ProgressColorKind.Current ) );
			}
			GetProgressDialog ().DisplayMode = ProgressDisplayMode.Completed;
			// If isConversionRunning is still set, the completed dialog is hidden at once and the
			// progress count restarts with limit 0.
			if ( isConversionRunning )
			{
				GetProgressDialog ().HideAndClear ();
				if ( Log.IsTraceEnabled )
				{
					Log.Trace ( ResourceLoader.DecryptString ( 1366 ) );
				}
				SetProgress ( 0 );
			}
			if ( Log.IsTraceEnabled )
			{
				Log.Trace ( ResourceLoader.DecryptString ( 1418 ) );
			}
		}

		/// <summary>
		/// Marshals onto the UI thread when called from a worker. It restarts the timer-driven
		/// progress count from 0 toward limit.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetProgress ( int limit )
		{
			if ( InvokeRequired )
			{
				// Invoke runs this same method again on the UI thread, where the timer and
				// counters are changed.
				VoidIntDelegate del = new VoidIntDelegate ( SetProgress );
				Invoke ( del, new object[] { limit } );
				return;
			}
			progressCount = 0;
			progressLimit = limit;
			progressTimer.Enabled = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadCategories ()
		{
			// The previous selection is read before Clear, which resets SelectedIndex to -1.
			int index = categoryCombo.SelectedIndex;
			categoryCombo.Items.Clear ();
			foreach ( string key in presetCollection.Categories )
			{
				string value = (string)resourceManager.GetObject ( key );
				categoryCombo.Items.Add ( String.IsNullOrEmpty ( value ) ? key : value );
			}
			if ( index == -1 )
			{
				// With no previous selection the saved index is read, defaulting to the current
				// index, which is -1 after Clear.
				index = propsProvider.Get<int> ( LastCategoryIndex_PN, categoryCombo.SelectedIndex );
			}
			// An out-of-range index, e.g. a saved 7 with 5 categories, falls back to the default
			// category's position.
			if ( index < categoryCombo.Items.Count && index != -1 )
			{
				categoryCombo.SelectedIndex = index;
				return;
			}
			categoryCombo.SelectedIndex = FindCategoryIndex ( presetCollection.DefaultCategory );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadPresets ( int categoryIndex )
		{
			// An index past the end becomes 0, while -1 means nothing is selected and leaves the
			// preset list untouched.
			if ( categoryIndex >= presetCollection.Categories.Count )
			{
				categoryIndex = 0;
			}
			if ( categoryIndex == -1 )
			{
				return;
			}
			// The current preset position is kept if the new category has enough presets;
			// otherwise the saved index is tried, then the first item.
			int presetIndex = presetCombo.SelectedIndex;
			IList<Preset> presets = presetCollection.Presets;
			List<Preset> categoryPresets = new List<Preset> ();
			string category = presetCollection.Categories [categoryIndex];
			foreach ( Preset preset in presets )
			{
				if ( preset.Category == category )
				{
					categoryPresets.Add ( preset );
				}
			}
			presetCombo.SetItems ( GuiLib.CreateCustomItemsList ( categoryPresets ) );
			if ( presetIndex < presetCombo.Items.Count && presetIndex != -1 )
			{
				presetCombo.SelectedIndex = presetIndex;
			}
			else if ( presetCombo.Items.Count > 0 )
			{
				int lastIndex = propsProvider.Get<int> ( LastPresetIndex_PN, 0 );
				if ( lastIndex == -1 || presetCombo.Items.Count <= lastIndex )
				{
					presetCombo.SelectedIndex = 0;
				}
				else
				{
					presetCombo.SelectedIndex = lastIndex;
				}
			}
			presetCombo.Refresh ();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int FindCategoryIndex ( string category )
		{
			// The combo holds display strings, so the key is translated as LoadCategories does;
			// IndexOf returns -1 when nothing matches.
			string value = (string)resourceManager.GetObject ( category );
			if ( !String.IsNullOrEmpty ( value ) )
			{
				category = value;
			}
			return categoryCombo.Items.IndexOf ( category );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeControls ()
		{
			// Any failure loading the button images is swallowed, leaving those buttons without
			// images.
			try
			{
				addFilesButton.Image = new Bitmap ( typeof ( Main ).Assembly.GetManifestResourceStream ( ResourceLoader.DecryptString ( 1464 ) ) );
				pauseButton.Image = new Bitmap ( typeof ( Main ).Assembly.GetManifestResourceStream ( ResourceLoader.DecryptString ( 1530 ) ) );
				startButton.Image = new Bitmap ( typeof ( Main ).Assembly.GetManifestResourceStream ( ResourceLoader.DecryptString ( 1600 ) ) );
				closeButton.Image = new Bitmap ( typeof ( Main ).Assembly.GetManifestResourceStream ( ResourceLoader.DecryptString ( 1698 ) ) );
			}
			catch
			{
			}
			// The tags button is hidden unless the app property reads as a true value.
			if ( !FormattingFunctions.IsTrueValue ( propman [DvsMain.App_TagsEditingEnabled_EN] ) )
			{
				tagsButton.Visible = false;
			}
			openFileDialog.Filter = GetInputFileFilter ();
			// An empty filter from GetInputFileFilter is replaced by the all-video-formats filter.
			if ( String.IsNullOrEmpty ( openFileDialog.Filter ) )
			{
				openFileDialog.Filter = VideoDefs.AllVideoFormatsFileDialogFilter;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeForm ()
		{
			// isThemeInactive is true when IsThemeActive returns 0.
			isThemeInactive = DVDVideoSoft.Utils.NativeMethods.IsThemeActive () == 0;
			categoryCombo.Items.Clear ();
			foreach ( string key in presetCollection.Categories )
			{
				string value = (string)resourceManager.GetObject ( key );
				categoryCombo.Items.Add ( String.IsNullOrEmpty ( value ) ? key : value );
			}
			// The handler is attached before LoadCategories, so the selection LoadCategories sets
			// can reach it.
			categoryCombo.SelectedIndexChanged += OnCategorySelectionChanged;
			LoadCategories ();
		}
	}
}
