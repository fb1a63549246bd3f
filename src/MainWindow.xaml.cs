/*
 * Main window of an editor and debugger for ghost projects, built around the HosuiContext held in
 * the Context dependency property, which is null while no project is open. Opening a project
 * builds a new context, and closing it sets Context to null; both first go through
 * CheckModifiedFiles, so unsaved edits are offered for saving or the action is cancelled.
 * Explorer, task list and toolbar commands all open files the same way: ask the context for an
 * IEditableFile, select it as the current tab, then focus its editor. Debug commands are queued on
 * the dispatcher at Background priority. A console text box sends input to the debug module and
 * keeps a history that the arrow keys step through. Window bounds, state and splitter sizes are
 * read from Settings.Current when the window is initialized and written back when it closes.
 */
using Hosui.Debugger;
using Hosui.TextEditor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TextEditor = Hosui.TextEditor;
using DebugEntry = Hosui.Debugger.Entry;
using FileEntry = Hosui.IO.FileEntry;
using Task = Hosui.TextEditor.Task;
using MessageBox = System.Windows.Forms.MessageBox;
using System.Diagnostics;
using System.ComponentModel;

namespace Hosui
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Property
        // for DataBinding
        public HosuiContext Context
        {
            get { return (HosuiContext)this.GetValue(ContextProperty); }
            set { this.SetValue(ContextProperty, value); }
        }
        /// <summary>
        /// Registering Context as a dependency property lets XAML bindings and command CanExecute
        /// checks follow it as it changes between a context and null.
        /// </summary>
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context", typeof(HosuiContext), typeof(MainWindow));
        #endregion

        #region Constructor
        public MainWindow()
        {
            InitializeComponent();
        }
        #endregion

        #region Method
        /// <summary>
        /// BeginInvoke returns at once, so the action runs only after the current handler finishes
        /// and after work queued at higher dispatcher priorities, such as input and rendering.
        /// </summary>
        private void AsyncInvoke(Action action)
        {
            Dispatcher.BeginInvoke(action, DispatcherPriority.Background);
        }

        private void AsyncInvoke<T>(Action<T> action, T param)
        {
            Dispatcher.BeginInvoke(action, DispatcherPriority.Background, param);
        }
        #endregion

        #region Events

        #region Window
        /// <summary>
        /// A stored zero means no value was saved, so the XAML defaults stay. As a result, a saved
        /// position of exactly (0,0) is never restored, while a size with only one zero side is
        /// still applied.
        /// </summary>
        private void MainWindow_Initialized(object sender, EventArgs e)
        {
            if (Settings.Current.Location.X != 0 || Settings.Current.Location.Y != 0)
            {
                this.Left = Settings.Current.Location.X;
                this.Top = Settings.Current.Location.Y;
            }

            if (Settings.Current.Size.Width != 0 || Settings.Current.Size.Height != 0)
            {
                this.Width = Settings.Current.Size.Width;
                this.Height = Settings.Current.Size.Height;
            }

            if (Settings.Current.SideWidth != 0)
            {
                this.sideColumn.Width = new GridLength(Settings.Current.SideWidth);
            }

            if (Settings.Current.MainRowHeight != 0)
            {
                this.mainRow.Height = new GridLength(Settings.Current.MainRowHeight);
            }

            if (Settings.Current.SideRowHeight != 0)
            {
                this.sideRow.Height = new GridLength(Settings.Current.SideRowHeight);
            }

            this.WindowState = Settings.Current.WindowState;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// If the user cancels any save prompt, the close is aborted and no settings are written.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!CheckModifiedFiles())
            {
                e.Cancel = true;
                return;
            }

            // RestoreBounds gives the normal-state bounds, so a maximized or minimized window
            // still saves a usable location and size, while the state itself is stored separately.
            Settings.Current.Location = this.RestoreBounds.Location;
            Settings.Current.Size = this.RestoreBounds.Size;
            Settings.Current.WindowState = this.WindowState;
            // Actual sizes are saved in pixels, and on the next start they come back as fixed
            // GridLength values.
            Settings.Current.SideWidth = this.sideColumn.ActualWidth;
            Settings.Current.MainRowHeight = this.mainRow.ActualHeight;
            Settings.Current.SideRowHeight = this.sideRow.ActualHeight;
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OptionMenuItem_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Editor
        private void EditorTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first added item is the newly selected tab's file, so its editor gets keyboard
            // focus whenever tabs change.
            if (e.AddedItems.Count > 0)
            {
                IEditableFile dictionaryFile = (IEditableFile)e.AddedItems[0];
                dictionaryFile.Editor.Focus();
            }
        }
        #endregion

        #region TaskList
        private void TaskListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListViewItem item = (ListViewItem)sender;
            Task task = (Task)item.DataContext;

            // A null result means the file is not opened in an editor, and the double click then
            // does nothing.
            IEditableFile file = Context.AddEditableFile(task.FullPath);

            if (file == null)
            {
                return;
            }

            this.editorTabControl.SelectedItem = file;
            file.Editor.JumpTo(task.Line - 1);
            file.Editor.Focus();
        }
        #endregion

        #region Explorer
        private void ExplorerTreeViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = (TreeViewItem)sender;
            var file = (FileEntry)item.DataContext;

            OpenFile(file.FullPath);
        }

        /// <summary>
        /// 指定したファイルをエディタなどで開く。
        /// </summary>
        /// <param name="path">開くファイルのフルパス</param>
        private void OpenFile(string path)
        {
            IEditableFile file = Context.AddEditableFile(path);

            // When the context gives no editor for the path, a file that exists on disk is handed
            // to the shell, which opens it with its associated program. A path that does not exist
            // is ignored.
            if (file == null)
            {
                if (File.Exists(path))
                {
                    Process.Start(path);
                }
                return;
            }

            this.editorTabControl.SelectedItem = file;
            file.Editor.Focus();        
        }
        #endregion

        #region Entry

        private void EntryTreeViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = (TreeViewItem)sender;
            var entry = (DebugEntry)item.DataContext;

            // Only leaf entries open the edit dialog. Entries with children return early, leaving
            // the event unhandled.
            if (entry.SubEntries.Count != 0)
            {
                return;
            }

            var dialog = new EntryDialog()
            {
                Entry = entry,
                Owner = this,
            };

            dialog.ShowDialog();

            e.Handled = true;
        }
        #endregion

        #region Command
        private void NewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IEditableFile dictionaryFile = Context.AddDictionaryFile();
            editorTabControl.SelectedItem = dictionaryFile;
            dictionaryFile.Editor.Focus();
        }

        private void FileCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Context != null;
        }

        private void OpenCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.OpenFileDialog()
            {
                AutoUpgradeEnabled = true,
                InitialDirectory = Context.RootDirectory,
                Filter = DictionaryFile.FileFilter,
                FilterIndex = 0,
                Multiselect = false,
                CheckFileExists = true,
            };

            // Only Cancel stops here. Every other dialog result goes on to open the chosen file
            // name.
            if(dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            IEditableFile file = Context.AddEditableFile(dialog.FileName);

            if (file == null)
            {
                return;
            }

            this.editorTabControl.SelectedItem = file;
            file.Editor.Focus();
        }

        private void OpenProjectCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog()
            {
                Description = "ゴーストディレクトリを指定してください",
                SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            };

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            OpenProject(dialog.SelectedPath);
        }

        /// <summary>
        /// 指定したディレクトリでゴーストプロジェクトを開く。
        /// </summary>
        /// <param name="directory"></param>
        private void OpenProject(string directory)
        {
            // A folder counts as a ghost project only if it contains ghost\master\descript.txt.
            // Any other folder is ignored without a message, and the recent list and the current
            // context are left untouched.
            if (!File.Exists(Path.Combine(directory, @"ghost\master\descript.txt")))
            {
                return;
            }

            //変更された物があるか確認
            if (!CheckModifiedFiles())
            {
                return;
            }

            // Keeps the recent-project list in most-recent-first order without duplicates: a known
            // folder moves to index 0, and a new one is inserted there.
            if (Settings.Current.RecentProjects.Contains(directory))
            {
                Settings.Current.RecentProjects.Move(Settings.Current.RecentProjects.IndexOf(directory), 0);
            }
            else
            {
                Settings.Current.RecentProjects.Insert(0, directory);
            }

            // The list is capped at five entries. Adding a sixth new folder makes the count 6, and
            // RemoveAt(5) drops the oldest. Moving an existing folder leaves the count unchanged.
            if (Settings.Current.RecentProjects.Count > 5)
            {
                Settings.Current.RecentProjects.RemoveAt(5);
            }

            // The context is rooted at ghost\master, not at the selected folder.
            Context = new HosuiContext(Path.Combine(directory, @"ghost\master"));
        }

        private void CloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //変更された物があるか確認
            if (!CheckModifiedFiles())
            {
                return;
            }

            // Clearing Context ends the project. FileCommand_CanExecute and the debugger
            // CanExecute checks then report false.
            Context = null;
        }

        /// <summary>
        /// 指定したファイルが変更されていた場合は、変更を保存するか確認を行う。
        /// </summary>
        /// <param name="item"></param>
        /// <returns>続けて操作を行う場合はTrue。キャンセルした場合はFalse</returns>
        private bool CheckModifiedFile(IEditableFile item)
        {
            // Unmodified files pass at once. For a modified file, Yes saves it and cancels the
            // operation if saving fails, No continues without saving, and Cancel or any other
            // result cancels.
            if (item.IsModified)
            {
                //変更されている場合は保存確認
                switch (MessageBox.Show(item.FileName + " は変更されています。保存しますか？",
                    "豊水",
                    System.Windows.Forms.MessageBoxButtons.YesNoCancel,
                    System.Windows.Forms.MessageBoxIcon.Warning,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1))
                {
                    case System.Windows.Forms.DialogResult.Yes:
                        //保存する。保存できなければ中断
                        if (!item.SaveFile())
                        {
                            return false;
                        }
                        break;
                    case System.Windows.Forms.DialogResult.No:
                        //保存しない
                        break;
                    default:
                        //キャンセル
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// プロジェクトでの編集ファイルが変更されていた場合、変更を保存するか確認を行う。
        /// </summary>
        /// <returns>続けて操作を行う場合はTrue。キャンセルした場合はFalse</returns>
        private bool CheckModifiedFiles()
        {
            // With no project open there is nothing to check, so the caller may go ahead.
            if (Context == null)
            {
                return true;
            }
            //変更された物があるか確認
            foreach (IEditableFile item in Context.EditingFiles)
            {
                //一つでもキャンセルされたら中断
                if (!CheckModifiedFile(item))
                {
                    return false;
                }
            }
            return true;
        }

        private void SaveCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DictionaryFile dic = (DictionaryFile)editorTabControl.SelectedItem;
            // The task list is rescanned only for this file, and only if the save succeeded.
            if (dic.SaveFile())
            {
                Context.RefreshTaskList(dic.FullPath);
            }
        }

        private void SaveAllCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // SaveFile results are ignored here, and the whole task list is rescanned even if some
            // saves failed.
            foreach (IEditableFile item in Context.EditingFiles)
            {
                item.SaveFile();
            }
            Context.RefreshTaskList();
        }

        private void RecentProjectCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OpenProject((string)e.Parameter);
        }

        private void CloseTabCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The selected tab is cast to DictionaryFile, not just IEditableFile. Removing it from
            // EditingFiles is what closes its tab, and that happens only after the modified check
            // lets the close go on.
            DictionaryFile dic = (DictionaryFile)editorTabControl.SelectedItem;
            //変更されているか確認
            if (!CheckModifiedFile(dic))
            {
                return;
            }

            Context.EditingFiles.Remove(dic);
        }

        private void EditingCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Checking editorTabControl for null covers the case where the named control has not
            // been assigned yet when WPF asks about command availability.
            e.CanExecute = editorTabControl != null && editorTabControl.SelectedItem != null;
        }

        private void CutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DictionaryFile dic = (DictionaryFile)editorTabControl.SelectedItem;
            dic.Editor.Cut();
        }

        private void CopyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DictionaryFile dic = (DictionaryFile)editorTabControl.SelectedItem;
            dic.Editor.Copy();
        }

        private void PasteCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DictionaryFile dic = (DictionaryFile)editorTabControl.SelectedItem;
            dic.Editor.Paste();
        }
        private void DeleteCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DictionaryFile dic = (DictionaryFile)editorTabControl.SelectedItem;
            dic.Editor.Delete();
        }
        private void SelectAllCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DictionaryFile dic = (DictionaryFile)editorTabControl.SelectedItem;
            dic.Editor.SelectAll();
        }

        private void UndoCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Undo is enabled only while the underlying text editor reports EnableUndo. The
            // short-circuit order makes sure the cast and lookup run only when a tab is selected.
            e.CanExecute = editorTabControl != null && editorTabControl.SelectedItem != null && ((DictionaryFile)editorTabControl.SelectedItem).Editor.TextEditor.EnableUndo;
        }
        private void UndoCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DictionaryFile dic = (DictionaryFile)editorTabControl.SelectedItem;
            dic.Editor.Undo();
        }

        private void RedoCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same as undo, but based on the editor's EnableRedo flag.
            e.CanExecute = editorTabControl != null && editorTabControl.SelectedItem != null && ((DictionaryFile)editorTabControl.SelectedItem).Editor.TextEditor.EnableRedo;
        }
        private void RedoCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DictionaryFile dic = (DictionaryFile)editorTabControl.SelectedItem;
            dic.Editor.Redo();
        }
        #endregion

        #region Debug
        private void StartDebugCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AsyncInvoke(() => Context.StartDebug());
        }

        private void StopDebugCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The console output is cleared at once, while StopDebug itself is queued and runs
            // after this handler returns.
            commandOutput.Document.Blocks.Clear();
            AsyncInvoke(() => Context.StopDebug());
        }

        private void RestartDebugCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Clear command output
            commandOutput.Document.Blocks.Clear();
            AsyncInvoke(() => Context.RestartDebug());
        }

        private void PauseDebugCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private void AttachDebugCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AsyncInvoke(() => Context.AttachDebug());
        }

        private void BeginDebuggerCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A null Module means no debug session is running, so the start-type commands are
            // allowed only then. EndDebuggerCommand_CanExecute is its exact opposite.
            e.CanExecute = Context != null && Context.Module == null;
        }

        private void EndDebuggerCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Context != null && Context.Module != null;
        }
        #endregion      

        private void ExplorerOpenMenuItem_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement item = (FrameworkElement)sender;
            // DataContext is read with "as", so a menu item that is not bound to a FileEntry does
            // nothing.
            FileEntry file = item.DataContext as FileEntry;
            if (file == null)
            {
                return;
            }

            // Files go through OpenFile, so editable ones open in a tab. Folders are handed to the
            // shell. A path that matches neither is ignored.
            if (File.Exists(file.FullPath))
            {
                OpenFile(file.FullPath);
            }
            else if (Directory.Exists(file.FullPath))
            {
                Process.Start(file.FullPath);
            }
        }

        private void ExplorerDeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement item = (FrameworkElement)sender;
            FileEntry file = item.DataContext as FileEntry;
            if (file == null)
            {
                return;
            }

            // The default button is No (Button2), so pressing Enter does not delete.
            if (MessageBox.Show(file.Name + " を削除しますか？",
                "豊水",
                System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Warning,
                System.Windows.Forms.MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            try
            {
                if (Directory.Exists(file.FullPath))
                {
                    // Folders are deleted recursively together with all their contents.
                    Directory.Delete(file.FullPath, true);
                }
                else
                {
                    File.Delete(file.FullPath);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // Only IO and access errors are caught and shown. In that case nothing else
                // changes: tabs, task list and tree all stay as they were.
                MessageBox.Show(file.Name + " を削除できませんでした。\n\n" + ex.Message, "豊水");
                return;
            }

            // The file, or a file in the folder, closes its tab.
            foreach (IEditableFile opened in Context.EditingFiles.Where(f => f.FullPath != null &&
                (string.Equals(f.FullPath, file.FullPath, StringComparison.OrdinalIgnoreCase) ||
                 f.FullPath.StartsWith(file.FullPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))).ToList())
            {
                Context.EditingFiles.Remove(opened);
            }
            Context.RefreshTaskList();

            // The clicked tree item sits in the Items of its parent folder, or of the root.
            var container = (TreeViewItem)((ContextMenu)item.Parent).PlacementTarget;
            ((ICollection<FileEntry>)ItemsControl.ItemsControlFromItemContainer(container).ItemsSource).Remove(file);
        }

        private void EntryAddMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Opened without an Entry, the dialog builds a new one, which goes to the engine as a
            // POST once it is added.
            var dialog = new EntryDialog() { Owner = this };

            // The new entry is added only if the dialog returns true, and always at the top level
            // of the module's entries.
            if (dialog.ShowDialog() == true)
            {
                Context.Module.Entries.Add(dialog.Entry);
            }
        }

        private void EntryEditMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new EntryDialog()
            {
                Entry = (DebugEntry)((FrameworkElement)sender).DataContext,
                Owner = this,
            };

            dialog.ShowDialog();
        }

        private void EntryDeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DebugEntry entry = (DebugEntry)((FrameworkElement)sender).DataContext;
            if (entry == null)
            {
                return;
            }

            // FullPath is a dot-separated path from the root. For "a.b.c", the loop finds "a"
            // among the root entries, then "b" inside a.SubEntries, and finally removes the entry
            // from b.SubEntries. A one-part path skips the loop and removes the entry from the
            // root. If any ancestor is missing, nothing is removed.
            string[] names = entry.FullPath.Split('.');

            var parent = Context.Module.Entries;

            for (int i = 1; i < names.Length; i++)
            {
                var parentEntry = parent.FirstOrDefault(p => p.Name == names[i - 1]);
                if (parentEntry == null)
                {
                    return;
                }
                parent = parentEntry.SubEntries;
            }

            parent.Remove(entry);
        }
        #endregion

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (Context == null)
            {
                return;
            }

            if (e.Key != Key.Return)
            {
                return;
            }

            var commandInput = (System.Windows.Controls.TextBox)sender;
            // Enter on an empty line is ignored and is not recorded in history.
            if (commandInput.Text.Length == 0)
            {
                return;
            }

            // Toggle echo-mode / command-mode
            if (commandInput.Text == ".")
            {
                commandInput.Clear();
                Context.Mode = Context.Mode == CommandMode.Echo ? CommandMode.Command : CommandMode.Echo;
                return;
            }
            
            // Outside a debug session, input is cleared and discarded. The "." toggle above still
            // works, because it is checked first.
            if (!Context.IsDebugging)
            {
                commandInput.Clear();
                return;
            }

            // A repeated command is removed and then appended, so it moves to the end of the
            // history. HistoryIndex is then set to Count, one past the last entry, which stands
            // for the empty input line.
            if(Context.CommandHistory.IndexOf(commandInput.Text) != -1)
            {
                Context.CommandHistory.Remove(commandInput.Text);
            }
            Context.CommandHistory.Add(commandInput.Text);
            Context.HistoryIndex = Context.CommandHistory.Count;

            var command = commandInput.Text;

            // Execute command & append output
            string output = Context.Module.Evaluate(
                Context.Mode == CommandMode.Echo ? command : string.Format("$({0})", command));

            commandInput.Clear();

            var para = new Paragraph { Margin = new Thickness(0D) };
            // Each console block starts with a green line naming the current mode and the command.
            // Output, if any, follows on the next line.
            para.Inlines.Add(new Run(string.Format("{0} > {1}", Context.Mode == CommandMode.Echo ? "echo-mode" : "command-mode", command)) { Foreground = System.Windows.Media.Brushes.Green });
            if (output.Length != 0)
            {
                para.Inlines.Add(new LineBreak());
                para.Inlines.Add(output);
            }

            commandOutput.Document.Blocks.Add(para);
            commandOutput.ScrollToEnd();

            // The module refresh is queued, so the new output shows before the refresh runs.
            AsyncInvoke(Context.Module.Refresh);
        }

        /// <summary>
        /// Runs in the preview phase, before the TextBox handles the key. Setting Handled keeps the
        /// arrow key from also moving the caret after the text has been replaced.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Context == null)
            {
                return;
            }

            int historyIndex = Context.HistoryIndex;
            int count = Context.CommandHistory.Count;
            if (count == 0)
            {
                return;
            }

            var commandInput = (System.Windows.Controls.TextBox)sender;

            if (e.Key == Key.Up)
            {
                // At index 0, or with an out-of-range index, Up wraps to the empty slot at Count
                // and clears the text. With three entries and the index at 3, Up shows entry 2,
                // then 1, then 0, then the empty line.
                if (historyIndex <= 0)
                {
                    historyIndex = count;
                    commandInput.Text = string.Empty;
                }
                else
                {
                    historyIndex--;
                    commandInput.Text = Context.CommandHistory[historyIndex];
                    commandInput.SelectAll();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Down)
            {
                // Down steps forward. Reaching Count clears the input and stops there. Going past
                // Count wraps to entry 0. For example, with three entries and the index at 3, Down
                // moves to 4, wraps to 0, and shows the first command.
                historyIndex++;
                if (historyIndex > count)
                {
                    historyIndex = 0;
                }
                else if (historyIndex == count)
                {
                    commandInput.Text = string.Empty;
                    Context.HistoryIndex = historyIndex;
                    return;
                }
                commandInput.Text = Context.CommandHistory[historyIndex];
                commandInput.SelectAll();
                e.Handled = true;
            }
            // Every branch other than reaching the empty slot ends here, saving the new position
            // for the next key press.
            Context.HistoryIndex = historyIndex;
        }
    }
}
