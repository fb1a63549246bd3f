/*
 * Represents one node of a dotted variable tree: a name, an optional parent, its values, and child
 * entries shown through a name-sorted view. Values and Value hold the same data, as an array and
 * as the items joined by a comma and a line break, and each setter rebuilds the other form and
 * IsArray. FullPath is built from the names up the parent chain and cached until a Name change
 * clears it for the entry and all its descendants.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Hosui.Debugger
{
    public class Entry : PropertyChangedBase, IEquatable<Entry>, IComparable<Entry>
    {
        /// <summary>
        /// With no parent, FullPath is just the name.
        /// </summary>
        public Entry(string name, params string[] values) : this(name, null, values) {}

        private string _name;
        private readonly Entry _parent;
        private string _value;
        private string[] _values;
        private string _fullPath = null;
        private bool _isArray;

        private readonly ObservableCollection<Entry> _subEntries = new ObservableCollection<Entry>();
        private readonly ListCollectionView _subEntriesView;

        public Entry(string name, Entry parent, params string[] values)
        {
            _name = name;
            _parent = parent;
            _values = values;

            if (_values != null)
            {
                // For values {"x","y"} Value is "x,\r\ny"; an empty array or a single empty string
                // gives a null Value, and null values leave Value null.
                string v = string.Join(",\r\n", _values);
                _value = v.Length == 0 ? null : v;
            }

            // IsArray means more than one value; one value or null is not an array.
            _isArray = _values != null ? _values.Length > 1 : false;

            _subEntriesView = new ListCollectionView(_subEntries);
            _subEntriesView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    // The cached paths, this entry's and its descendants', are cleared so the next
                    // read rebuilds them from the new name.
                    ClearFullPath();
                    OnPropertyChanged("Name");
                }
            }
        }

        private void ClearFullPath()
        {
            _fullPath = null;
            foreach (Entry entry in _subEntries)
                entry.ClearFullPath();
        }

        public Entry Parent
        {
            get { return _parent; }
        }

        public string FullPath
        {
            get
            {
                if (_fullPath == null)
                {
                    // For c under b under a, parts collects c, b, a and is reversed into "a.b.c".
                    Entry ancestor = _parent;
                    List<string> parts = new List<string> {Name};

                    while (ancestor != null)
                    {
                        parts.Add(ancestor.Name);
                        ancestor = ancestor.Parent;
                    }

                    _fullPath = string.Join(".", Enumerable.Reverse(parts).ToArray());
                }

                return _fullPath;
            }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;

                    // Setting Value to null leaves Values and IsArray as they were.
                    if (_value != null)
                    {
                        // Splitting on \n leaves \r and spaces that Trim removes, so "x,\r\ny"
                        // comes back as "x," and "y".
                        _values = _value.Split('\n').Select(p => p.Trim()).ToArray();
                        // The join put a comma at the end of every line but the last.
                        for (int i = 0; i < _values.Length - 1; i++)
                            if (_values[i].EndsWith(","))
                                _values[i] = _values[i].Substring(0, _values[i].Length - 1);
                        IsArray = _values != null ? _values.Length > 1 : false;
                    }

                    // Raised once Values is set, so a handler reads the new values.
                    OnPropertyChanged("Value");
                }
            }
        }

        public string[] Values
        {
            get { return _values; }
            set
            {
                // The check compares array references, so a new array with the same items still
                // counts as a change.
                if (_values != value)
                {
                    _values = value;
                    // Value is updated below without raising a Value event.
                    OnPropertyChanged("Values");

                    if (_values != null)
                    {
                        string v = string.Join(",\r\n", _values);
                        _value = v.Length == 0 ? null : v;    
                    }

                    IsArray = _values != null ? _values.Length > 1 : false;
                }
            }
        }

        public bool IsArray
        {
            get { return _isArray; }
            set
            {
                if (_isArray != value)
                {
                    _isArray = value;
                    OnPropertyChanged("IsArray");
                }
            }
        }

        public ObservableCollection<Entry> SubEntries
        {
            get { return _subEntries; }
        }

        public ListCollectionView SubEntriesView
        {
            get { return _subEntriesView; }
        }

        /// <summary>
        /// Ordering uses Name only, so same-named entries under different parents compare equal,
        /// while Equals uses FullPath.
        /// </summary>
        public int CompareTo(Entry other)
        {
            return Comparer<string>.Default.Compare(Name, other.Name);
        }

        public bool Equals(Entry other)
        {
            return this.FullPath == other.FullPath;
        }
    }
}
