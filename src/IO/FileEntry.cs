/*
 * Models files and folders for a tree view. FileEntry shows a file name and a 16×16 icon taken
 * from the file's shell association, shared per lowercase extension through a static cache.
 * FolderEntry adds Items, which lists subfolders first and then files on first read and keeps that
 * list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Hosui.IO
{
    public class FileEntry : INotifyPropertyChanged
    {
        /// <summary>
        /// Static and keyed by extension, so each file of one extension shows the icon first
        /// extracted for it; entries are never removed.
        /// </summary>
        static readonly Dictionary<string, ImageSource> _cachedIcons = new Dictionary<string, ImageSource>();

        private string _name;
        private ImageSource _icon;

        public FileEntry(string path)
        {
            _name = System.IO.Path.GetFileName(path);
            FullPath = path;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string FullPath { get; private set; }

        public ImageSource Icon
        {
            get
            {
                if (_icon == null)
                {
                    // Lowercasing makes ".TXT" and ".txt" share one cache slot.
                    var ext = System.IO.Path.GetExtension(FullPath).ToLower();

                    if (!_cachedIcons.TryGetValue(ext, out _icon))
                    {
                        using (System.Drawing.Icon i = System.Drawing.Icon.ExtractAssociatedIcon(FullPath))
                        {
                            _icon = Imaging.CreateBitmapSourceFromHIcon(
                                i.Handle,
                                new System.Windows.Int32Rect(0, 0, i.Width, i.Height),
                                BitmapSizeOptions.FromWidthAndHeight(16, 16));

                            // Freezing makes the bitmap read-only, which lets WPF share the one
                            // image across elements and threads.
                            _icon.Freeze();

                            _cachedIcons.Add(ext, _icon);
                        }
                    }
                }

                return _icon;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class FolderEntry : FileEntry
    {
        private DirectoryInfo _dirInfo;
        private ObservableCollection<FileEntry> _items;

        public FolderEntry(string path) : base(path)
        {
            _dirInfo = new DirectoryInfo(path);
        }

        public ObservableCollection<FileEntry> Items
        {
            get
            {
                // The folder is read only on first access and later changes on disk do not appear;
                // subfolders are FolderEntry too, so each level is read only when opened.
                if (_items == null)
                {
                    _items = new ObservableCollection<FileEntry>();

                    foreach(var dir in _dirInfo.GetDirectories())
                    {
                        _items.Add(new FolderEntry(dir.FullName));
                    }

                    foreach(var file in _dirInfo.GetFiles())
                    {
                        _items.Add(new FileEntry(file.FullName));
                    }
                }

                return _items;
            }
        }
    }
}
