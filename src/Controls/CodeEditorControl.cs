/*
 * Hosts a Windows Forms TextEditorControl inside WPF and forwards edit commands to it. Clipboard
 * and selection commands go through the active text area's clipboard handler, while undo and redo
 * go to the control itself.
 */
using System;
using System.Windows.Forms.Integration;
using ICSharpCode.TextEditor;

namespace Hosui.Controls
{
    /// <summary>
    /// ICSharpCode.TextEditor をホストする編集画面です。
    /// </summary>
    public class CodeEditorControl : WindowsFormsHost
    {
        /// <summary>
        /// Created with the host and set as its Child in the constructor, so every command below
        /// acts on this one instance.
        /// </summary>
        private readonly TextEditorControl _textEditor = new TextEditorControl();

        public CodeEditorControl()
        {
            Child = _textEditor;
        }

        /// <summary>
        /// ホストしているテキストエディタを取得します。
        /// </summary>
        public TextEditorControl TextEditor
        {
            get { return _textEditor; }
        }

        public void Cut()
        {
            // The clipboard handler methods take event-handler parameters, so this host is passed
            // as sender with EventArgs.Empty because no real event lies behind the call.
            _textEditor.ActiveTextAreaControl.TextArea.ClipboardHandler.Cut(this, EventArgs.Empty);
        }

        public void Copy()
        {
            _textEditor.ActiveTextAreaControl.TextArea.ClipboardHandler.Copy(this, EventArgs.Empty);
        }

        public void Paste()
        {
            _textEditor.ActiveTextAreaControl.TextArea.ClipboardHandler.Paste(this, EventArgs.Empty);
        }

        public void Delete()
        {
            _textEditor.ActiveTextAreaControl.TextArea.ClipboardHandler.Delete(this, EventArgs.Empty);
        }

        public void SelectAll()
        {
            _textEditor.ActiveTextAreaControl.TextArea.ClipboardHandler.SelectAll(this, EventArgs.Empty);
        }

        public void Undo()
        {
            _textEditor.Undo();
        }

        public void Redo()
        {
            _textEditor.Redo();
        }

        /// <summary>
        /// 指定した行 (0 から数える) へ移動します。
        /// </summary>
        public void JumpTo(int line)
        {
            // The line is zero-based. For a line past the end, GetFirstCharIndexFromLine gives -1
            // and the caret goes to the end of the text.
            _textEditor.ActiveTextAreaControl.JumpTo(line);
        }
    }
}
