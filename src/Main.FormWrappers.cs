/*
 * Gives the Main form a flat set of static helpers, each wrapping exactly one Windows Forms, IO,
 * diagnostics, threading or preset-editor call behind Object-typed parameters and returns. Every
 * helper casts its arguments back to a concrete type and then makes that single call. If a caller
 * passes an object of another type, the cast throws InvalidCastException; if it passes a null
 * receiver, a NullReferenceException is thrown when the member is reached. Every method is marked
 * NoInlining, so the JIT keeps each one as its own call frame. None of them holds state, and
 * value-type results such as Boolean, Int32, DialogResult and Color are returned unboxed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using Timer = System.Windows.Forms.Timer;

namespace FreeVideoToApp
{
    public sealed partial class Main : DvsMain
    {
        /// <summary>
        /// Returns the folder the user picked as a String typed as Object; callers cast it back
        /// before using it as a path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetSelectedFolderPath(Object dialog) => ((FolderBrowserDialog) dialog).SelectedPath;
        /// <summary>
        /// Returns Control.Focus's answer: false when the control cannot take focus, for example
        /// while it is hidden or disabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean FocusControl(Object control) => ((Control) control).Focus();
        /// <summary>
        /// Directory.CreateDirectory creates every missing parent and does nothing if the folder
        /// already exists. The returned DirectoryInfo is handed back as Object, and a null or empty
        /// path throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object EnsureDirectory(Object path) => Directory.CreateDirectory((String) path);
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Int32 GetBuilderLength(Object builder) => ((StringBuilder) builder).Length;
        /// <summary>
        /// StringBuilder.Remove edits the builder in place and returns that same instance. With
        /// Length 10, Remove(8, 2) leaves 8 characters, while Remove(9, 2) throws
        /// ArgumentOutOfRangeException because 9 + 2 exceeds 10.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object RemoveFromBuilder(Object builder, Int32 startIndex, Int32 length) => ((StringBuilder) builder).Remove(startIndex, length);
        /// <summary>
        /// Accepts any collection that implements ICollection&lt;ConversionItem&gt;, so a List or
        /// an array of ConversionItem both work here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Int32 GetConversionItemCount(Object items) => ((ICollection<ConversionItem>) items).Count;
        /// <summary>
        /// When true, the dialog puts the process's current directory back after it closes, so
        /// browsing does not change later relative-path resolution.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRestoreDirectory(Object dialog, Boolean value) => ((FileDialog) dialog).RestoreDirectory = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMultiselect(Object dialog, Boolean value) => ((OpenFileDialog) dialog).Multiselect = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseWaitCursor(Object control, Boolean value) => ((Control) control).UseWaitCursor = value;
        /// <summary>
        /// Returns the shared wait cursor instance. SetCurrentCursor applies it, and
        /// GetDefaultCursor gives the cursor to switch back to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetWaitCursor() => Cursors.WaitCursor;
        /// <summary>
        /// Cursor.Current lasts only until Windows Forms next processes mouse messages, unlike
        /// UseWaitCursor, which stays set on the control until it is cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCurrentCursor(Object cursor) => Cursor.Current = (Cursor) cursor;
        /// <summary>
        /// Returns the String array of every selected path; this only yields more than one entry
        /// when Multiselect was enabled before the dialog was shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetFileNames(Object dialog) => ((FileDialog) dialog).FileNames;
        /// <summary>
        /// Path.GetFileName keeps only the part after the last directory separator; for
        /// "C:\\a\\b.mp4" it yields "b.mp4", and a null path gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetFileNameOnly(Object path) => Path.GetFileName((String) path);
        /// <summary>
        /// String.Concat treats a null argument as empty, so a null among the four parts is skipped
        /// without throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object ConcatenateStrings(Object first, Object second, Object third, Object fourth) => String.Concat((String) first, (String) second, (String) third, (String) fourth);
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearSelectedItems(Object items) => ((ListView.SelectedListViewItemCollection) items).Clear();
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SelectControl(Object control) => ((Control) control).Select();
        /// <summary>
        /// Setting Focused on a ListViewItem moves the keyboard focus rectangle inside the list; it
        /// does not change which items are selected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetItemFocused(Object item, Boolean value) => ((ListViewItem) item).Focused = value;
        /// <summary>
        /// Scrolls the list so the item at that index is on screen; an index outside the item range
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnsureListItemVisible(Object listView, Int32 index) => ((ListView) listView).EnsureVisible(index);
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetDefaultCursor() => Cursors.Default;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetFilesNotOpenedMessage() => CommonData.FilesNotOpened;
        /// <summary>
        /// Passing an owner keeps the message box modal to that window and centred on it. The
        /// button the user pressed comes back as a DialogResult.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowMessageWithOwner(Object owner, Object text, Object caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show((IWin32Window) owner, (String) text, (String) caption, buttons, icon);
        /// <summary>
        /// Suspends repainting until EndListUpdate is called on the same ListView. Calls must be
        /// paired, or the list stays frozen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BeginListUpdate(Object listView) => ((ListView) listView).BeginUpdate();
        /// <summary>
        /// Detaches the item from whatever ListView currently holds it, and the list's remaining
        /// indices shift down by one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RemoveListItem(Object item) => ((ListViewItem) item).Remove();
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean IsControlFocused(Object control) => ((Control) control).Focused;
        /// <summary>
        /// FocusedItem can be null when no item holds focus, so the Object returned may be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetFocusedListItem(Object listView) => ((ListView) listView).FocusedItem;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnsureItemVisible(Object item) => ((ListViewItem) item).EnsureVisible();
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EndListUpdate(Object listView) => ((ListView) listView).EndUpdate();
        /// <summary>
        /// Stop halts Tick events, and StartTimer resumes them with the full Interval counted from
        /// the moment of the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StopTimer(Object timer) => ((Timer) timer).Stop();
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StartTimer(Object timer) => ((Timer) timer).Start();
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetPlayLabel() => CommonData.Play;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolStripItemText(Object item, Object text) => ((ToolStripItem) item).Text = (String) text;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMenuItemChecked(Object item, Boolean value) => ((ToolStripMenuItem) item).Checked = value;
        /// <summary>
        /// Empties the whole item collection, which also drops the current selection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearListItems(Object items) => ((ListView.ListViewItemCollection) items).Clear();
        /// <summary>
        /// Any CommonDialog works here, whether a file, folder or colour dialog. The result is OK
        /// only when the user confirms the choice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowDialogWithOwner(Object dialog, Object owner) => ((CommonDialog) dialog).ShowDialog((IWin32Window) owner);
        /// <summary>
        /// FileName holds just the first selected path, or an empty String if nothing was chosen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetFileName(Object dialog) => ((FileDialog) dialog).FileName;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteText(Object writer, Object text) => ((TextWriter) writer).Write((String) text);
        /// <summary>
        /// Close flushes buffered text and releases the stream; any WriteText on the same writer
        /// afterwards throws ObjectDisposedException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseWriter(Object writer) => ((TextWriter) writer).Close();
        /// <summary>
        /// ReadLine returns null once the end of the stream is reached, so a loop over this helper
        /// stops on a null result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object ReadLineFromReader(Object reader) => ((TextReader) reader).ReadLine();
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseReader(Object reader) => ((TextReader) reader).Close();
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetWarningLabel() => CommonData.Warning;
        /// <summary>
        /// This overload has no owner window and shows only an OK button.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowMessage(Object text, Object caption) => MessageBox.Show((String) text, (String) caption);
        /// <summary>
        /// A rooted path starts at a drive or a separator, such as "C:\\x" or "\\x"; "x\\y" is
        /// relative. A null path gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean IsRootedPath(Object path) => Path.IsPathRooted((String) path);
        /// <summary>
        /// Tag is whatever object was stored on the control earlier and may be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetControlTag(Object control) => ((Control) control).Tag;
        /// <summary>
        /// Returns false both for a missing folder and for a null or invalid path, and also when
        /// the path names a file rather than a folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean DirectoryExists(Object path) => Directory.Exists((String) path);
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Keys GetKeyCode(Object args) => ((KeyEventArgs) args).KeyCode;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetDragData(Object args) => ((DragEventArgs) args).Data;
        /// <summary>
        /// IDataObject.GetData returns null when the dragged data does not offer the requested
        /// format.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetDataByFormat(Object data, Object format) => ((IDataObject) data).GetData((String) format);
        /// <summary>
        /// ToLower follows the current thread culture, so case mapping can differ between cultures.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object ToLowerText(Object text) => ((String) text).ToLower();
        /// <summary>
        /// The comparison is ordinal and case-sensitive, so callers lowercase both sides first for
        /// a case-insensitive match. A null value throws ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean ContainsText(Object text, Object value) => ((String) text).Contains((String) value);
        /// <summary>
        /// The effect chosen here decides the cursor shown during the drag and whether DragDrop
        /// fires on release.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDragEffect(Object args, DragDropEffects effect) => ((DragEventArgs) args).Effect = effect;
        /// <summary>
        /// Looks up the position, inside the selection, of a list index. With items 2 and 5
        /// selected, position 1 yields 5, and position 2 throws ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Int32 GetSelectedIndexAt(Object indices, Int32 index) => ((ListView.SelectedIndexCollection) indices)[index];
        /// <summary>
        /// Clone produces a separate ListViewItem carrying the same text and subitems, so it does
        /// not share list membership with the source item.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object CloneListItem(Object item) => ((ListViewItem) item).Clone();
        /// <summary>
        /// Replaces the item stored at that index in place, without changing the item count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetListItemAt(Object items, Int32 index, Object item) => ((ListView.ListViewItemCollection) items)[index] = (ListViewItem) item;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetFormatsKey(Object editor) => ((IPresetEditor) editor).FormatsKey;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetCodecsKey(Object editor) => ((IPresetEditor) editor).CodecsKey;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetExtenderKey(Object editor) => ((IPresetEditor) editor).ExtenderKey;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetExtensionsKey(Object editor) => ((IPresetEditor) editor).ExtensionsKey;
        /// <summary>
        /// Assigns the preset collection that the editor will work on; FetchPresetCollection reads
        /// it back through the same property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitPresetEditor(Object editor, Object presets) => ((IPresetEditor) editor).PresetCollection = (PresetCollection) presets;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object FetchPresetCollection(Object editor) => ((IPresetEditor) editor).PresetCollection;
        /// <summary>
        /// Interval is in milliseconds; a timer set to 500 ticks about twice a second.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Int32 GetTimerInterval(Object timer) => ((Timer) timer).Interval;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseForm(Object form) => ((Form) form).Close();
        /// <summary>
        /// String inequality compares contents, not references. "a" against a separate "a" gives
        /// false, two nulls give false, and null against "" gives true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean IsStringDifferent(Object first, Object second) => (String) first != (String) second;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowFormDialog(Object form, Object owner) => ((Form) form).ShowDialog((IWin32Window) owner);
        /// <summary>
        /// Returns the Process's StartInfo, which the setters below fill in before StartProcess
        /// launches it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetStartInfo(Object process) => ((Process) process).StartInfo;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetProcessFileName(Object startInfo, Object fileName) => ((ProcessStartInfo) startInfo).FileName = (String) fileName;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetProcessFileName(Object startInfo) => ((ProcessStartInfo) startInfo).FileName;
        /// <summary>
        /// Returns the calling thread; GetThreadCulture then reads the formatting culture of that
        /// thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetCurrentThread() => Thread.CurrentThread;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetThreadCulture(Object thread) => ((Thread) thread).CurrentCulture;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetCultureName(Object culture) => ((CultureInfo) culture).Name;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetProcessArguments(Object startInfo, Object arguments) => ((ProcessStartInfo) startInfo).Arguments = (String) arguments;
        /// <summary>
        /// Process.Start on an instance returns true only when a new process was started, and false
        /// when an existing one was reused.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean StartProcess(Object process) => ((Process) process).Start();
        /// <summary>
        /// The static Process.Start opens a file or program by name. It returns the started
        /// Process, or null when no new process was created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object StartProcessFile(Object fileName) => Process.Start((String) fileName);
        /// <summary>
        /// Adding an index selects the item at that list index, so SelectedIndexChanged handlers
        /// run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Int32 AddSelectedIndex(Object indices, Int32 index) => ((ListView.SelectedIndexCollection) indices).Add(index);
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetStopLabel() => CommonData.Stop;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetToolStripItems(Object toolStrip) => ((ToolStrip) toolStrip).Items;
        /// <summary>
        /// AddRange appends the ToolStripItem array in its given order after any items already
        /// present.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToolStripItems(Object items, Object newItems) => ((ToolStripItemCollection) items).AddRange((ToolStripItem[]) newItems);
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlName(Object control, Object name) => ((Control) control).Name = (String) name;
        /// <summary>
        /// ApplyResources sets the target's properties from resource entries keyed by the name
        /// given, such as "name.Text" or "name.Size".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyResourcesToControl(Object resources, Object target, Object name) => ((ComponentResourceManager) resources).ApplyResources(target, (String) name);
        /// <summary>
        /// Every handler-adding helper uses +=, so registering the same delegate twice makes it run
        /// twice. The delegate must be of the exact event type, or the cast throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddDropDownOpeningHandler(Object dropDown, Object handler) => ((ToolStripDropDown) dropDown).Opening += (CancelEventHandler) handler;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolStripItemName(Object item, Object name) => ((ToolStripItem) item).Name = (String) name;
        /// <summary>
        /// Click fires both for a mouse click and for keyboard activation of the item.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToolStripItemClickHandler(Object item, Object handler) => ((ToolStripItem) item).Click += (EventHandler) handler;
        /// <summary>
        /// DefaultExt is appended to a typed file name that has no extension, and is given without
        /// the leading dot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDefaultExtension(Object dialog, Object extension) => ((FileDialog) dialog).DefaultExt = (String) extension;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddTimerTickHandler(Object timer, Object handler) => ((Timer) timer).Tick += (EventHandler) handler;
        /// <summary>
        /// Registers the caption with this ToolTip for that one control; calling it again replaces
        /// the earlier caption.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlToolTip(Object toolTip, Object control, Object caption) => ((ToolTip) toolTip).SetToolTip((Control) control, (String) caption);
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseVisualStyleBackColor(Object button, Boolean value) => ((ButtonBase) button).UseVisualStyleBackColor = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControlClickHandler(Object control, Object handler) => ((Control) control).Click += (EventHandler) handler;
        /// <summary>
        /// Color values are structs, so each getter returns a copy of the system or named colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetControlDarkDarkColor() => SystemColors.ControlDarkDark;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlBackColor(Object control, Color color) => ((Control) control).BackColor = color;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetComboBoxDropDownStyle(Object comboBox, ComboBoxStyle style) => ((ComboBox) comboBox).DropDownStyle = style;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormattingEnabled(Object control, Boolean value) => ((ListControl) control).FormattingEnabled = value;
        /// <summary>
        /// SelectionChangeCommitted fires only for a choice the user makes, not when code changes
        /// SelectedIndex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddSelectionChangeCommittedHandler(Object comboBox, Object handler) => ((ComboBox) comboBox).SelectionChangeCommitted += (EventHandler) handler;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetTransparentColor() => Color.Transparent;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetControlColor() => SystemColors.Control;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetWindowColor() => SystemColors.Window;
        /// <summary>
        /// KeyUp supplies KeyEventArgs, which GetKeyCode reads to find the key that was released.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControlKeyUpHandler(Object control, Object handler) => ((Control) control).KeyUp += (KeyEventHandler) handler;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControlLeaveHandler(Object control, Object handler) => ((Control) control).Leave += (EventHandler) handler;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetComboBoxDrawMode(Object comboBox, DrawMode mode) => ((ComboBox) comboBox).DrawMode = mode;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlMinimumSize(Object control, Size size) => ((Control) control).MinimumSize = size;
        /// <summary>
        /// AllowDrop must be true for DragEnter and DragDrop to fire on the control at all.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlAllowDrop(Object control, Boolean value) => ((Control) control).AllowDrop = value;
        /// <summary>
        /// AddRange adds the column headers left to right in array order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddColumnHeaders(Object columns, Object headers) => ((ListView.ColumnHeaderCollection) columns).AddRange((ColumnHeader[]) headers);
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlContextMenuStrip(Object control, Object menu) => ((Control) control).ContextMenuStrip = (ContextMenuStrip) menu;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFullRowSelect(Object listView, Boolean value) => ((ListView) listView).FullRowSelect = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetListViewHeaderStyle(Object listView, ColumnHeaderStyle style) => ((ListView) listView).HeaderStyle = style;
        /// <summary>
        /// With HideSelection false, selected rows stay highlighted while the list does not have
        /// focus.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHideSelection(Object listView, Boolean value) => ((ListView) listView).HideSelection = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseCompatibleStateImageBehavior(Object listView, Boolean value) => ((ListView) listView).UseCompatibleStateImageBehavior = value;
        /// <summary>
        /// The View value picks the layout; column headers are shown only in Details view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetListViewView(Object listView, View view) => ((ListView) listView).View = view;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddSelectedIndexChangedHandler(Object listView, Object handler) => ((ListView) listView).SelectedIndexChanged += (EventHandler) handler;
        /// <summary>
        /// DragDrop fires only if the DragEnter handler set an effect other than None through
        /// SetDragEffect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddDragDropHandler(Object control, Object handler) => ((Control) control).DragDrop += (DragEventHandler) handler;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddDragEnterHandler(Object control, Object handler) => ((Control) control).DragEnter += (DragEventHandler) handler;
        /// <summary>
        /// MouseUp delivers MouseEventArgs, which give the button that was released and the pointer
        /// position relative to the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControlMouseUpHandler(Object control, Object handler) => ((Control) control).MouseUp += (MouseEventHandler) handler;
    }
}
