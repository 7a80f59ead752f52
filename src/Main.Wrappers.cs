/*
 * Holds Main's static setup and a large set of small static helpers. Each helper takes its
 * operands as object, casts them to a concrete WinForms, IO, text or collection type, and performs
 * one member access or call. Because the parameters are object, a wrong argument type only shows
 * up at run time, as an InvalidCastException inside the helper, and a null control, list or
 * builder throws NullReferenceException when its member is used. Every helper is marked
 * NoInlining, so each stays its own call frame, and none of them keeps state between calls. Some
 * only work in a set order, such as getting an enumerator, then MoveNext, then Current, or
 * SuspendLayout followed by ResumeLayout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;

using DVDVideoSoft.Utils;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.PresetEditor;

using DVDVideoSoft.VideoUtils;
using DVDVideoSoft.Resources;


namespace FreeVideoToApp
{
	public sealed partial class Main: DvsMain
	{
		#region Construction

		/// <summary>
		/// Runs once, before Main's statics are first used, and fills four static name fields from
		/// strings the resource loader returns for fixed numeric keys. If a lookup throws here, the
		/// type initializer fails and Main becomes unusable.
		/// </summary>
		static Main()
		{
			// The cast is needed because ConcatStrings returns object. This first name is the only
			// one given the Controller.UI_EN prefix, and string concatenation treats a null part
			// as empty.
			iTunesPlaylistEnabled_PN = (string)ConcatStrings(Controller.UI_EN, Localization.ResourceLoader.DecryptString(7550));
			LastOutputFolder_PN = Localization.ResourceLoader.DecryptString(7598);
			LastPresetIndex_PN = Localization.ResourceLoader.DecryptString(7634);
			LastCategoryIndex_PN = Localization.ResourceLoader.DecryptString(7668);
		}

		#endregion

		/// <summary>
		/// Returns the Type for a runtime handle, which is the same lookup the typeof operator
		/// performs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
		{
			return Type.GetTypeFromHandle(handle);
		}

		/// <summary>
		/// The cast to Icon happens before the form is touched, so a wrong object type leaves the
		/// current icon in place.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFormIcon(object form, object icon)
		{
			((Form)form).Icon = (Icon)icon;
		}

		/// <summary>
		/// For a Form this sets the title bar caption. For other controls it sets their displayed
		/// text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlText(object control, object text)
		{
			((Control)control).Text = (string)text;
		}

		/// <summary>
		/// Reads CommonData each time it is called rather than caching the value. The other
		/// CommonData getters below do the same.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFailedToLoadPresetsText()
		{
			return CommonData.FailedToLoadPresets;
		}

		/// <summary>
		/// Tag accepts any object, so only the control argument is cast.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlTag(object control, object tag)
		{
			((Control)control).Tag = tag;
		}

		/// <summary>
		/// EndsWith(string) is culture-sensitive and case-sensitive. A null suffix throws
		/// ArgumentNullException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringEndsWith(object text, object suffix)
		{
			return ((string)text).EndsWith((string)suffix);
		}

		/// <summary>
		/// A null operand is treated as empty, so ConcatStrings(null, "x") returns "x". The result
		/// comes back as object and must be cast by the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatStrings(object first, object second)
		{
			return (string)first + (string)second;
		}

		/// <summary>
		/// Returns the live column collection, so changes made through GetColumnHeader and
		/// SetColumnHeaderWidth affect the visible list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListViewColumns(object listView)
		{
			return ((ListView)listView).Columns;
		}

		/// <summary>
		/// An index outside zero to count minus one throws ArgumentOutOfRangeException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetColumnHeader(object columns, int index)
		{
			return ((ListView.ColumnHeaderCollection)columns)[index];
		}

		/// <summary>
		/// The returned Graphics is tied to the control's handle and owned by the caller. It should
		/// be released, for example with DisposeObject, once measuring is done.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateControlGraphics(object control)
		{
			return ((Control)control).CreateGraphics();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetControlFont(object control)
		{
			return ((Control)control).Font;
		}

		/// <summary>
		/// Returns a fractional width and height in pixels for the given font. A caller turning
		/// this into a column width has to round or truncate it to an int.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static SizeF MeasureTextSize(object graphics, object text, object font)
		{
			return ((Graphics)graphics).MeasureString((string)text, (Font)font);
		}

		/// <summary>
		/// In WinForms a width of -1 sizes the column to its longest item and -2 sizes it to the
		/// header text. Other values are taken as pixels.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetColumnHeaderWidth(object column, int width)
		{
			((ColumnHeader)column).Width = width;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetControlWidth(object control)
		{
			return ((Control)control).Width;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetColumnHeaderWidth(object column)
		{
			return ((ColumnHeader)column).Width;
		}

		/// <summary>
		/// The object must be exactly a List&lt;string&gt;. GetStringCollectionCount accepts any
		/// ICollection&lt;string&gt;.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetStringListCount(object list)
		{
			return ((List<string>)list).Count;
		}

		/// <summary>
		/// Returns false, rather than throwing, for null, empty or malformed paths and when access
		/// is denied. A false result therefore does not prove the file is absent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool FileExists(object path)
		{
			return File.Exists((string)path);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListViewItems(object listView)
		{
			return ((ListView)listView).Items;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetListViewItemCount(object items)
		{
			return ((ListView.ListViewItemCollection)items).Count;
		}

		/// <summary>
		/// Valid indexes run from zero to GetListViewItemCount minus one. Anything else throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListViewItemAt(object items, int index)
		{
			return ((ListView.ListViewItemCollection)items)[index];
		}

		/// <summary>
		/// Changing Selected updates the ListView's SelectedItems and SelectedIndices and raises
		/// its selection events.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetListViewItemSelected(object item, bool selected)
		{
			((ListViewItem)item).Selected = selected;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void UpdateLayoutBackground(object layoutAdjuster)
		{
			((LayoutAdjuster)layoutAdjuster).UpdateBackgroundImage();
		}

		/// <summary>
		/// Returns -1 when nothing is selected, so callers must check for that before using the
		/// value as an index.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetListControlSelectedIndex(object listControl)
		{
			return ((ListControl)listControl).SelectedIndex;
		}

		/// <summary>
		/// The handler is added with +=, so adding the same handler twice makes it run twice. Shown
		/// fires only the first time the form is displayed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddFormShownHandler(object form, object handler)
		{
			((Form)form).Shown += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFormIcon(object form)
		{
			return ((Form)form).Icon;
		}

		/// <summary>
		/// Has the same effect as SetFormIcon.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ApplyFormIcon(object form, object icon)
		{
			((Form)form).Icon = (Icon)icon;
		}

		/// <summary>
		/// The editor object must implement IPresetEditor, or the cast throws before SetIcon runs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetPresetEditorIcon(object editor, object icon)
		{
			((IPresetEditor)editor).SetIcon((Icon)icon);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListViewSelectedItems(object listView)
		{
			return ((ListView)listView).SelectedItems;
		}

		/// <summary>
		/// Returns a non-generic enumerator positioned before the first selected item. MoveNextItem
		/// must return true before GetEnumeratorCurrent gives a meaningful value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectedItemEnumerator(object selectedItems)
		{
			return ((ListView.SelectedListViewItemCollection)selectedItems).GetEnumerator();
		}

		/// <summary>
		/// Current is only meaningful after MoveNext has returned true and before it returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEnumeratorCurrent(object enumerator)
		{
			return ((IEnumerator)enumerator).Current;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListViewItemTag(object item)
		{
			return ((ListViewItem)item).Tag;
		}

		/// <summary>
		/// Returns false once the collection is exhausted, which is the stopping point for loops
		/// built from these helpers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool MoveNextItem(object enumerator)
		{
			return ((IEnumerator)enumerator).MoveNext();
		}

		/// <summary>
		/// Accepts any IDisposable, such as the Graphics from CreateControlGraphics. An object that
		/// is not IDisposable throws InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeObject(object disposable)
		{
			((IDisposable)disposable).Dispose();
		}

		/// <summary>
		/// Returns whatever object the progress reporter supplied, which may be null. The numeric
		/// part is read with GetProgressPercentage.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProgressUserState(object args)
		{
			return ((ProgressChangedEventArgs)args).UserState;
		}

		/// <summary>
		/// True when the call comes from a thread other than the one that created the control's
		/// handle. In that case the control must be reached through InvokeControl.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetInvokeRequired(object control)
		{
			return ((Control)control).InvokeRequired;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetProgressPercentage(object args)
		{
			return ((ProgressChangedEventArgs)args).ProgressPercentage;
		}

		/// <summary>
		/// Blocks the calling thread. A value of 0 only yields the rest of the time slice, and any
		/// sleep on the UI thread freezes the window.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SleepThread(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}

		/// <summary>
		/// Runs the delegate on the control's thread and blocks until it finishes, then returns the
		/// delegate's return value. args must be an object[] matching the delegate's parameters.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object InvokeControl(object control, object method, object args)
		{
			return ((Control)control).Invoke((Delegate)method, (object[])args);
		}

		/// <summary>
		/// Returns the same builder, so calls can be chained. For example, "{0} of {1}" with 3 and
		/// 5 appends "3 of 5", and a placeholder index above 1 throws FormatException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AppendFormatTwoArgs(object builder, object format, object arg0, object arg1)
		{
			return ((StringBuilder)builder).AppendFormat((string)format, arg0, arg1);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AppendFormatOneArg(object builder, object format, object arg0)
		{
			return ((StringBuilder)builder).AppendFormat((string)format, arg0);
		}

		/// <summary>
		/// True when the asynchronous operation was cancelled before it finished.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsCancelled(object args)
		{
			return ((AsyncCompletedEventArgs)args).Cancelled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFileIsFailedText()
		{
			return CommonData.FileIsFailed;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetConversionCompleteText()
		{
			return CommonData.ConversionCompleteSuccessful;
		}

		/// <summary>
		/// Appending a null string adds nothing and still returns the builder.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AppendText(object builder, object text)
		{
			return ((StringBuilder)builder).Append((string)text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSomeFilesNotProcessedText()
		{
			return CommonData.SomeFilesWereNotProcessed;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetConversionFailedText()
		{
			return CommonData.ConversionFailed;
		}

		/// <summary>
		/// Enabling starts Tick events on the UI thread at the timer's interval, and disabling
		/// stops them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTimerEnabled(object timer, bool enabled)
		{
			((System.Windows.Forms.Timer)timer).Enabled = enabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetComboBoxItems(object comboBox)
		{
			return ((ComboBox)comboBox).Items;
		}

		/// <summary>
		/// Removes every item.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ClearComboBoxItems(object items)
		{
			((ComboBox.ObjectCollection)items).Clear();
		}

		/// <summary>
		/// Returns null when no resource has that name. IsStringNullOrEmpty covers both that case
		/// and an empty value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetResourceString(object resourceManager, object name)
		{
			return ((ResourceManager)resourceManager).GetString((string)name);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsStringNullOrEmpty(object text)
		{
			return String.IsNullOrEmpty((string)text);
		}

		/// <summary>
		/// Returns the index of the new item. In a sorted ComboBox this is its sorted position, not
		/// the count minus one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int AddComboBoxItem(object items, object item)
		{
			return ((ComboBox.ObjectCollection)items).Add(item);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetComboBoxItemCount(object items)
		{
			return ((ComboBox.ObjectCollection)items).Count;
		}

		/// <summary>
		/// A value of -1 clears the selection, and other out-of-range values throw
		/// ArgumentOutOfRangeException. A change raises SelectedIndexChanged, which runs any
		/// handler added with AddComboBoxSelectedIndexChangedHandler.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetListControlSelectedIndex(object listControl, int index)
		{
			((ListControl)listControl).SelectedIndex = index;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetStringCollectionCount(object collection)
		{
			return ((ICollection<string>)collection).Count;
		}

		/// <summary>
		/// Uses an ordinal, case-sensitive comparison. Two nulls compare equal, but null and "" do
		/// not.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreStringsEqual(object first, object second)
		{
			return (string)first == (string)second;
		}

		/// <summary>
		/// Invalidates the control and its children and repaints them immediately instead of
		/// waiting for the message loop.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RefreshControl(object control)
		{
			((Control)control).Refresh();
		}

		/// <summary>
		/// Matches items with Equals and returns -1 when the item is not present.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetComboBoxItemIndex(object items, object item)
		{
			return ((ComboBox.ObjectCollection)items).IndexOf(item);
		}

		/// <summary>
		/// Returns null rather than throwing when no resource has that exact, case-sensitive name.
		/// The returned stream belongs to the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetManifestResource(object assembly, object name)
		{
			return ((Assembly)assembly).GetManifestResourceStream((string)name);
		}

		/// <summary>
		/// ButtonBase covers Button, CheckBox and RadioButton.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetButtonImage(object button, object image)
		{
			((ButtonBase)button).Image = (Image)image;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlVisible(object control, bool visible)
		{
			((Control)control).Visible = visible;
		}

		/// <summary>
		/// The filter must be pipe-separated pairs such as "Text|*.txt|All|*.*". A malformed value
		/// throws ArgumentException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFileDialogFilter(object dialog, object filter)
		{
			((FileDialog)dialog).Filter = (string)filter;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFileDialogFilter(object dialog)
		{
			return ((FileDialog)dialog).Filter;
		}

		/// <summary>
		/// Paired with RemoveSelectedIndexChangedHandler, which must be passed an equal delegate.
		/// Removing a handler that was never added does nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddComboBoxSelectedIndexChangedHandler(object comboBox, object handler)
		{
			((ComboBox)comboBox).SelectedIndexChanged += (EventHandler)handler;
		}

		/// <summary>
		/// Reads false while any parent is hidden, even if this control's own Visible was set to
		/// true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetControlVisible(object control)
		{
			return ((Control)control).Visible;
		}

		/// <summary>
		/// Null parts count as empty, as in ConcatStrings.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatThreeStrings(object first, object second, object third)
		{
			return (string)first + (string)second + (string)third;
		}

		/// <summary>
		/// Does not overwrite: an existing destination throws IOException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CopyFile(object source, object destination)
		{
			File.Copy((string)source, (string)destination);
		}

		/// <summary>
		/// A null array throws ArgumentNullException, while null elements count as empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatStringArray(object parts)
		{
			return string.Concat((string[])parts);
		}

		/// <summary>
		/// "C:\a\b.mp4" gives "C:\a", and a root path such as "C:\" gives null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDirectoryName(object path)
		{
			return Path.GetDirectoryName((string)path);
		}

		/// <summary>
		/// Only the last extension is removed, so "movie.part.mp4" gives "movie.part".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFileNameWithoutExtension(object path)
		{
			return Path.GetFileNameWithoutExtension((string)path);
		}

		/// <summary>
		/// Includes the dot, so "b.mp4" gives ".mp4". A path with no extension gives an empty
		/// string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFileExtension(object path)
		{
			return Path.GetExtension((string)path);
		}

		/// <summary>
		/// Throws IOException if the destination exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void MoveFile(object source, object destination)
		{
			File.Move((string)source, (string)destination);
		}

		/// <summary>
		/// Returns the live collection of selected row indexes, which GetSelectedIndexCount and
		/// GetSelectedIndexEnumerator read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectedIndices(object listView)
		{
			return ((ListView)listView).SelectedIndices;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetSelectedIndexCount(object selectedIndices)
		{
			return ((ListView.SelectedIndexCollection)selectedIndices).Count;
		}

		/// <summary>
		/// Disabling a control also disables its children.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlEnabled(object control, bool enabled)
		{
			((Control)control).Enabled = enabled;
		}

		/// <summary>
		/// Reads false while any parent is disabled, whatever this control's own setting is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetControlEnabled(object control)
		{
			return ((Control)control).Enabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetSelectedItemCount(object selectedItems)
		{
			return ((ListView.SelectedListViewItemCollection)selectedItems).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectedIndexEnumerator(object selectedIndices)
		{
			return ((ListView.SelectedIndexCollection)selectedIndices).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetControlText(object control)
		{
			return ((Control)control).Text;
		}

		/// <summary>
		/// Each call asks VideoFunctions again, since nothing is stored here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsAvConverterAvailable()
		{
			return VideoFunctions.CheckForAVConverter();
		}

		/// <summary>
		/// Layout is deferred until the matching ResumeControlLayout, so the two calls must be
		/// balanced.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SuspendControlLayout(object control)
		{
			((Control)control).SuspendLayout();
		}

		/// <summary>
		/// Performs any layout that was deferred while layout was suspended.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ResumeControlLayout(object control)
		{
			((Control)control).ResumeLayout();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ArrangeLayoutControls(object layoutAdjuster, bool hideCategory)
		{
			((LayoutAdjuster)layoutAdjuster).ArrangeControls(hideCategory);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetConversionProgressText()
		{
			return CommonData.ConversionProgress;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveSelectedIndexChangedHandler(object comboBox, object handler)
		{
			((ComboBox)comboBox).SelectedIndexChanged -= (EventHandler)handler;
		}

		/// <summary>
		/// The flag is passed straight through to the adjuster.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RepositionLayoutEditor(object layoutAdjuster, bool themeActive)
		{
			((LayoutAdjuster)layoutAdjuster).RepositionEditor(themeActive);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetListViewBorderStyle(object listView, BorderStyle style)
		{
			((ListView)listView).BorderStyle = style;
		}

		/// <summary>
		/// TextBoxBase covers TextBox and RichTextBox.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTextBoxBorderStyle(object textBox, BorderStyle style)
		{
			((TextBoxBase)textBox).BorderStyle = style;
		}

		/// <summary>
		/// Returns null when nothing is selected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetComboBoxSelectedItem(object comboBox)
		{
			return ((ComboBox)comboBox).SelectedItem;
		}

		/// <summary>
		/// If the second path is rooted, it replaces the first: "C:\out" with "D:\x.mp4" gives
		/// "D:\x.mp4".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CombinePaths(object first, object second)
		{
			return Path.Combine((string)first, (string)second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListViewItemEnumerator(object items)
		{
			return ((ListView.ListViewItemCollection)items).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListViewItemText(object item)
		{
			return ((ListViewItem)item).Text;
		}

		/// <summary>
		/// Culture-sensitive, returning a negative, zero or positive value. With ignoreCase true,
		/// "ABC" against "abc" gives 0, and null sorts before any string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CompareStrings(object first, object second, bool ignoreCase)
		{
			return string.Compare((string)first, (string)second, ignoreCase);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExceptionMessage(object exception)
		{
			return ((Exception)exception).Message;
		}

		/// <summary>
		/// For example, PowerOf(2, 10) returns 1024. A negative base with a fractional power gives
		/// NaN.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double PowerOf(double value, double power)
		{
			return Math.Pow(value, power);
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException when startIndex plus length exceeds the text length.
		/// SubstringOf("video.mp4", 0, 5) gives "video".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SubstringOf(object text, int startIndex, int length)
		{
			return ((string)text).Substring(startIndex, length);
		}

		/// <summary>
		/// Creates the item with the text in the first column and returns it. Later columns are
		/// filled with AddSubItem on its SubItems.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AddListViewItem(object items, object text)
		{
			return ((ListView.ListViewItemCollection)items).Add((string)text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListViewItemSubItems(object item)
		{
			return ((ListViewItem)item).SubItems;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AddSubItem(object subItems, object text)
		{
			return ((ListViewItem.ListViewSubItemCollection)subItems).Add((string)text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetTrackCount(object tracks)
		{
			return ((ICollection<TrackSet.BasicTrackInfo>)tracks).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ClearIntList(object list)
		{
			((List<int>)list).Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetListViewItemTag(object item, object tag)
		{
			((ListViewItem)item).Tag = tag;
		}

		/// <summary>
		/// Returns -1 when the item is not in a ListView.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetListViewItemIndex(object item)
		{
			return ((ListViewItem)item).Index;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsITunesInstalled()
		{
			return iTunesHelper.IsITtunesInstalled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectedItemAt(object selectedItems, int index)
		{
			return ((ListView.SelectedListViewItemCollection)selectedItems)[index];
		}

		/// <summary>
		/// Shows the dialog modally and blocks until it closes. The result is typically OK or
		/// Cancel.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowCommonDialog(object dialog)
		{
			return ((CommonDialog)dialog).ShowDialog();
		}
	}
}
