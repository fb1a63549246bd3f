// Stand-in for the ICSharpCode.TextEditor library: a plain-text Windows Forms editor with only the
// members that Hosui calls, under the library's own names, so that the real
// ICSharpCode.TextEditor.dll can take its place. It draws no colours; colouring is the real control's.
using System;
using System.Windows.Forms;
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor
{
    public class TextEditorControl : UserControl
    {
        private readonly RichTextBox _box = new RichTextBox
        {
            Dock = DockStyle.Fill,
            AcceptsTab = true,
            DetectUrls = false,
            WordWrap = false,
            HideSelection = false,
        };

        public TextEditorControl()
        {
            Document = new DefaultDocument();
            ActiveTextAreaControl = new TextAreaControl(_box);
            _box.TextChanged += (sender, e) => OnTextChanged(e);
            Controls.Add(_box);
        }

        public IDocument Document { get; private set; }

        public TextAreaControl ActiveTextAreaControl { get; private set; }

        public override string Text
        {
            get { return _box.Text; }
            set { _box.Text = value; }
        }

        public bool EnableUndo
        {
            get { return _box.CanUndo; }
        }

        public bool EnableRedo
        {
            get { return _box.CanRedo; }
        }

        public void Undo()
        {
            _box.Undo();
        }

        public void Redo()
        {
            _box.Redo();
        }
    }

    public class TextAreaControl
    {
        private readonly RichTextBox _box;

        internal TextAreaControl(RichTextBox box)
        {
            _box = box;
            TextArea = new TextArea(box);
        }

        public TextArea TextArea { get; private set; }

        /// <summary>
        /// Puts the caret at the start of the zero-based line and scrolls it into view.
        /// </summary>
        public void JumpTo(int line)
        {
            int index = _box.GetFirstCharIndexFromLine(line);
            _box.Select(index < 0 ? _box.TextLength : index, 0);
            _box.ScrollToCaret();
        }
    }

    public class TextArea
    {
        internal TextArea(RichTextBox box)
        {
            ClipboardHandler = new TextAreaClipboardHandler(box);
        }

        public TextAreaClipboardHandler ClipboardHandler { get; private set; }
    }

    public class TextAreaClipboardHandler
    {
        private readonly RichTextBox _box;

        internal TextAreaClipboardHandler(RichTextBox box)
        {
            _box = box;
        }

        public void Cut(object sender, EventArgs e)
        {
            _box.Cut();
        }

        public void Copy(object sender, EventArgs e)
        {
            _box.Copy();
        }

        /// <summary>
        /// Pastes the clipboard's text only, so the editor stays plain text.
        /// </summary>
        public void Paste(object sender, EventArgs e)
        {
            _box.Paste(DataFormats.GetFormat(DataFormats.UnicodeText));
        }

        public void Delete(object sender, EventArgs e)
        {
            _box.SelectedText = string.Empty;
        }

        public void SelectAll(object sender, EventArgs e)
        {
            _box.SelectAll();
        }
    }
}
