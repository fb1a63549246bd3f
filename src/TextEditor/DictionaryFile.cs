/*
 * Represents one open dictionary document. It owns its own CodeEditorControl and tracks the path,
 * display name and unsaved state, raising change notices for the name and the state. Any text
 * change marks the file modified, and LoadFile or SaveFile clears the flag after success. Both
 * read and write with the system default encoding. A new instance has no path, so its first save
 * asks for one.
 */
using System;
using System.IO;
using System.Text;
using Hosui.Controls;
using ICSharpCode.TextEditor.Document;

namespace Hosui.TextEditor
{
    /// <summary>
    /// エディタで編集する辞書ファイルです。
    /// </summary>
    public class DictionaryFile : PropertyChangedBase, IEditableFile
    {
        /// <summary>
        /// ファイルを開く・保存するダイアログのフィルタです。
        /// </summary>
        public const string FileFilter = "華和梨辞書ファイル|*.kis|AYA 辞書ファイル|*.dic|すべてのファイル|*.*";

        /// <summary>
        /// Each file has its own editor, so caret and undo history stay separate per file.
        /// </summary>
        private readonly CodeEditorControl _editor = new CodeEditorControl();
        private string _fullPath;
        /// <summary>
        /// Shown until a path is set, and offered as the name in the save dialog.
        /// </summary>
        private string _fileName = "無題";
        private bool _isModified;

        public DictionaryFile()
        {
            // This also fires when LoadFile assigns the text, which is why LoadFile resets
            // IsModified afterwards.
            _editor.TextEditor.TextChanged += (sender, e) => IsModified = true;
        }

        #region IEditableFile メンバ
        public string FullPath
        {
            get { return _fullPath; }
        }

        public string FileName
        {
            get { return _fileName; }
            private set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }

        public CodeEditorControl Editor
        {
            get { return _editor; }
        }

        public bool IsModified
        {
            get { return _isModified; }
            private set
            {
                if (_isModified != value)
                {
                    _isModified = value;
                    OnPropertyChanged("IsModified");
                }
            }
        }

        /// <summary>
        /// タスク一覧と同じくシステムの既定の文字コードで読み込みます。
        /// </summary>
        public bool LoadFile(string path)
        {
            try
            {
                // Only IO and access errors are caught. On failure the text and path stay as
                // before, and the method returns false.
                _editor.TextEditor.Text = File.ReadAllText(path, Encoding.Default);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }

            // The path is set only after the read succeeds, so a failed load leaves no path
            // behind.
            SetPath(path);
            IsModified = false;
            return true;
        }

        /// <summary>
        /// パスの無いファイルは先に保存先を尋ねます。
        /// </summary>
        public bool SaveFile()
        {
            if (_fullPath == null)
            {
                var dialog = new System.Windows.Forms.SaveFileDialog()
                {
                    Filter = FileFilter,
                    FileName = _fileName,
                };

                // Cancelling returns false with nothing written and the path still null.
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }

                // The path is set before writing, so if the write then fails, the next save goes
                // to the chosen path without asking again.
                SetPath(dialog.FileName);
            }

            try
            {
                File.WriteAllText(_fullPath, _editor.TextEditor.Text, Encoding.Default);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }

            IsModified = false;
            return true;
        }
        #endregion

        /// <summary>
        /// The editor takes the highlighting that the file's extension selects.
        /// </summary>
        private void SetPath(string path)
        {
            _fullPath = path;
            FileName = Path.GetFileName(path);
            // An untitled file gets highlighting on its first save. An extension that no loaded
            // mode lists gives the manager's default mode.
            _editor.TextEditor.Document.HighlightingStrategy = HighlightingManager.Manager.FindHighlighterForFile(path);
        }
    }
}
