/*
 * Holds one task found in a source file, with its description, full path, file name and line
 * number, and raises PropertyChanged for a property only when it is set to a different value.
 */
using System.IO;

namespace Hosui.TextEditor
{
    public class Task : PropertyChangedBase
    {
        private string _description;
        private string _fullPath;
        private string _fileName;
        private int _line;

        public Task(string description, string fullPath, int line)
        {
            _description = description;
            _fullPath = fullPath;
            // FileName is taken from the path once here; setting FullPath later does not change
            // it, as each setter updates and raises only its own property.
            _fileName = Path.GetFileName(fullPath);
            _line = line;
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public string FullPath
        {
            get { return _fullPath; }
            set
            {
                if (_fullPath != value)
                {
                    _fullPath = value;
                    OnPropertyChanged("FullPath");
                }
            }
        }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }

        public int Line
        {
            get { return _line; }
            set
            {
                if (_line != value)
                {
                    _line = value;
                    OnPropertyChanged("Line");
                }
            }
        }
    }
}
