// Stand-in for the ICSharpCode.TextEditor library: only the highlighting members that Hosui calls,
// under the library's own names, so that the real ICSharpCode.TextEditor.dll can take its place.
// It finds syntax definitions and picks one for a file; colouring is the real control's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace ICSharpCode.TextEditor.Document
{
    /// <summary>
    /// A highlighting mode: the name and the file extensions of one syntax definition.
    /// </summary>
    public interface IHighlightingStrategy
    {
        string Name { get; }

        string[] Extensions { get; }
    }

    public class DefaultHighlightingStrategy : IHighlightingStrategy
    {
        public DefaultHighlightingStrategy(string name, string[] extensions)
        {
            Name = name;
            Extensions = extensions;
        }

        public string Name { get; private set; }

        public string[] Extensions { get; private set; }
    }

    /// <summary>
    /// A source of syntax definitions.
    /// </summary>
    public interface ISyntaxModeFileProvider
    {
        ICollection<IHighlightingStrategy> SyntaxModes { get; }
    }

    /// <summary>
    /// The syntax definitions (*.xshd) of one folder. Each file's root element gives the mode's
    /// name and its extensions, separated by ';'.
    /// </summary>
    public class FileSyntaxModeProvider : ISyntaxModeFileProvider
    {
        private readonly List<IHighlightingStrategy> _syntaxModes = new List<IHighlightingStrategy>();

        public FileSyntaxModeProvider(string directory)
        {
            foreach (string file in Directory.GetFiles(directory, "*.xshd"))
            {
                using (var reader = XmlReader.Create(file))
                {
                    reader.MoveToContent();
                    string extensions = reader.GetAttribute("extensions") ?? string.Empty;
                    _syntaxModes.Add(new DefaultHighlightingStrategy(
                        reader.GetAttribute("name"),
                        extensions.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)));
                }
            }
        }

        public ICollection<IHighlightingStrategy> SyntaxModes
        {
            get { return _syntaxModes; }
        }
    }

    public class HighlightingManager
    {
        private static readonly HighlightingManager _manager = new HighlightingManager();

        private readonly List<IHighlightingStrategy> _modes = new List<IHighlightingStrategy>();

        private readonly IHighlightingStrategy _default = new DefaultHighlightingStrategy("Default", new string[0]);

        public static HighlightingManager Manager
        {
            get { return _manager; }
        }

        public void AddSyntaxModeFileProvider(ISyntaxModeFileProvider syntaxModeFileProvider)
        {
            _modes.AddRange(syntaxModeFileProvider.SyntaxModes);
        }

        /// <summary>
        /// The mode whose extensions hold the file's extension, else the default mode.
        /// </summary>
        public IHighlightingStrategy FindHighlighterForFile(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            return _modes.FirstOrDefault(m => m.Extensions.Any(
                e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase))) ?? _default;
        }
    }

    /// <summary>
    /// The document that a TextEditorControl edits.
    /// </summary>
    public interface IDocument
    {
        IHighlightingStrategy HighlightingStrategy { get; set; }
    }

    public class DefaultDocument : IDocument
    {
        public IHighlightingStrategy HighlightingStrategy { get; set; }
    }
}
