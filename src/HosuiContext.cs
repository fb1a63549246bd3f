/*
 * Holds the state of one open ghost project: its root folder, the files open in editors, the task
 * list gathered from .kis files, console history and mode, and the debug target. The constructor
 * builds the full task list at once, and RefreshTaskList(path) later patches it for a single file.
 * AddEditableFile reuses an already open file or opens a .kis, .dic or .txt file through
 * DictionaryFile. StartDebug loads a LocalModule on the root folder and AttachDebug connects a
 * RemoteModule on the configured port. StopDebug disposes the module and clears it, and every
 * change to Module also announces IsDebugging.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Hosui.Debugger;
using Hosui.IO;
using Hosui.TextEditor;
using Task = Hosui.TextEditor.Task;

namespace Hosui
{
    /// <summary>
    /// 開いているゴーストプロジェクトを表現します。
    /// </summary>
    public class HosuiContext : PropertyChangedBase
    {
        private readonly string _rootDirectory;
        private readonly FolderEntry _rootFolder;
        private readonly ObservableCollection<IEditableFile> _editingFiles = new ObservableCollection<IEditableFile>();
        private readonly ObservableCollection<Task> _tasks = new ObservableCollection<Task>();
        private readonly List<string> _commandHistory = new List<string>();
        /// <summary>
        /// Null while not debugging. Set only through Module, so the IsDebugging notice always
        /// follows a change.
        /// </summary>
        private IDebuggable _module;
        /// <summary>
        /// The console starts in Echo mode.
        /// </summary>
        private CommandMode _mode = CommandMode.Echo;

        /// <param name="rootDirectory">ゴーストの ghost\master フォルダ。</param>
        public HosuiContext(string rootDirectory)
        {
            _rootDirectory = rootDirectory;
            _rootFolder = new FolderEntry(rootDirectory);

            // Scans every .kis file under the root recursively. Directory.GetFiles throws if the
            // root folder does not exist, so construction fails in that case.
            RefreshTaskList();
        }

        #region Property
        /// <summary>
        /// プロジェクトのルートディレクトリを取得します。
        /// </summary>
        public string RootDirectory
        {
            get { return _rootDirectory; }
        }

        /// <summary>
        /// エクスプローラに表示するルートフォルダを取得します。
        /// </summary>
        public FolderEntry RootFolder
        {
            get { return _rootFolder; }
        }

        /// <summary>
        /// 編集中のファイルの一覧を取得します。
        /// </summary>
        public ObservableCollection<IEditableFile> EditingFiles
        {
            get { return _editingFiles; }
        }

        /// <summary>
        /// タスクの一覧を取得します。
        /// </summary>
        public ObservableCollection<Task> Tasks
        {
            get { return _tasks; }
        }

        /// <summary>
        /// デバッグ対象を取得します。デバッグしていない間は<c>null</c>です。
        /// </summary>
        public IDebuggable Module
        {
            get { return _module; }
            private set
            {
                // Assigning the same module again raises no notifications.
                if (_module != value)
                {
                    _module = value;
                    OnPropertyChanged("Module");
                    // IsDebugging is computed from _module and has no setter, so its change notice
                    // has to be raised here.
                    OnPropertyChanged("IsDebugging");
                }
            }
        }

        /// <summary>
        /// デバッグ中であれば<c>true</c>を返します。
        /// </summary>
        public bool IsDebugging
        {
            get { return _module != null; }
        }

        /// <summary>
        /// コンソールの入力モードを取得または設定します。
        /// </summary>
        public CommandMode Mode
        {
            get { return _mode; }
            set
            {
                if (_mode != value)
                {
                    _mode = value;
                    OnPropertyChanged("Mode");
                }
            }
        }

        /// <summary>
        /// コンソールに入力したコマンドの履歴を取得します。
        /// </summary>
        public List<string> CommandHistory
        {
            get { return _commandHistory; }
        }

        /// <summary>
        /// 履歴の現在位置です。CommandHistory.Count は最新の次の空欄を表します。
        /// </summary>
        public int HistoryIndex { get; set; }
        #endregion

        #region Method
        /// <summary>
        /// 指定したファイルをエディタで開きます。既に開いていればそのファイルを返します。
        /// </summary>
        /// <returns>エディタで開けないファイルや読み込みに失敗した場合は<c>null</c>。</returns>
        public IEditableFile AddEditableFile(string path)
        {
            // Paths are compared OrdinalIgnoreCase, so C:\Ghost\a.kis and c:\ghost\A.KIS find the
            // same open file. Untitled files have a null FullPath, and string.Equals(null, path)
            // is false, so they never match.
            IEditableFile file = _editingFiles.FirstOrDefault(
                f => string.Equals(f.FullPath, path, StringComparison.OrdinalIgnoreCase));
            if (file != null)
            {
                return file;
            }

            // The extension is lower-cased before the switch, so A.KIS is accepted. Any other
            // extension returns null without reading the file.
            switch (Path.GetExtension(path).ToLower())
            {
                case ".kis":
                case ".dic":
                case ".txt":
                    break;
                default:
                    return null;
            }

            var dictionaryFile = new DictionaryFile();
            // A file that fails to load is never added, so EditingFiles holds only files whose
            // text was read.
            if (!dictionaryFile.LoadFile(path))
            {
                return null;
            }

            _editingFiles.Add(dictionaryFile);
            return dictionaryFile;
        }

        /// <summary>
        /// 新しい辞書ファイルを作成します。
        /// </summary>
        public IEditableFile AddDictionaryFile()
        {
            // No duplicate check: each call adds a new untitled file with a null FullPath.
            var dictionaryFile = new DictionaryFile();
            _editingFiles.Add(dictionaryFile);
            return dictionaryFile;
        }

        /// <summary>
        /// プロジェクト内のすべての華和梨辞書ファイルからタスクの一覧を作り直します。
        /// </summary>
        public void RefreshTaskList()
        {
            // Clearing first makes a rescan replace the list rather than append to it.
            _tasks.Clear();

            foreach (Task task in TaskListParser.ParseTasks(
                Directory.GetFiles(_rootDirectory, "*.kis", SearchOption.AllDirectories)))
            {
                _tasks.Add(task);
            }
        }

        /// <summary>
        /// 指定したファイルのタスクだけを作り直します。
        /// </summary>
        public void RefreshTaskList(string fullPath)
        {
            // ToList copies the matches before any removal, because removing from _tasks while
            // enumerating a Where query over it would throw. Unlike AddEditableFile, this
            // comparison is exact and case-sensitive.
            foreach (Task task in _tasks.Where(t => t.FullPath == fullPath).ToList())
            {
                _tasks.Remove(task);
            }

            // A file that is not .kis only loses its tasks, matching the *.kis pattern of the full
            // scan.
            if (string.Equals(Path.GetExtension(fullPath), ".kis", StringComparison.OrdinalIgnoreCase))
            {
                foreach (Task task in TaskListParser.ParseTasks(new[] { fullPath }))
                {
                    _tasks.Add(task);
                }
            }
        }

        /// <summary>
        /// プロジェクトのエンジンを読み込んでデバッグを開始します。
        /// </summary>
        public void StartDebug()
        {
            // Assigning Module raises its notices first, and Refresh then reads the property,
            // which already holds the new instance.
            Module = new LocalModule(_rootDirectory);
            Module.Refresh();
        }

        /// <summary>
        /// デバッグを終了し、エンジンを解放します。
        /// </summary>
        public void StopDebug()
        {
            // Requires an active debug session; with Module null this call throws
            // NullReferenceException.
            Module.Dispose();
            Module = null;
        }

        public void RestartDebug()
        {
            // Stops first so the old engine is disposed before a new one loads from the same
            // folder.
            StopDebug();
            StartDebug();
        }

        /// <summary>
        /// 既に動いているエンジンに接続してデバッグを開始します。
        /// </summary>
        public void AttachDebug()
        {
            // The port is read from Settings.Current on each attach, so a changed DebugPort takes
            // effect next time. The RemoteModule constructor opens no connection; each request
            // connects on its own.
            Module = new RemoteModule(Settings.Current.DebugPort);
            Module.Refresh();
        }
        #endregion
    }
}
