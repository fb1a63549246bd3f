/*
 * Keeps a local mirror of a debug target's variables and functions and turns edits to that mirror
 * into text requests to the target. Debug(verb, id, params) builds a request from a verb line, an
 * ID header and numbered Reference headers, hands it to the abstract Debug(string) that a subclass
 * implements, and returns the numbered Value lines of the response in key order. RefreshVariables
 * rebuilds Entries from the target's dotted variable names while _updatingVariableInternal is set,
 * so the events that rebuild raises are not sent back. After that, adding, removing or editing an
 * entry posts, deletes or puts it on the target.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Collections.Specialized;

namespace Hosui.Debugger
{
    public abstract partial class AbstractModule : IDebuggable, System.IDisposable
    {
        /// <summary>
        /// The top-level Entries collection is watched here, and each SubEntries collection as
        /// RefreshVariables creates it, so additions and removals at any level reach the engine.
        /// </summary>
        public AbstractModule()
        {
            _entries.CollectionChanged += new NotifyCollectionChangedEventHandler(Variables_CollectionChanged);
            _functions.CollectionChanged += new NotifyCollectionChangedEventHandler(Functions_CollectionChanged);

            // Both views wrap the live collections, so items added later show up in them; the
            // variable view sorts by Name ascending and the function view keeps insertion order.
            _entriesView = new ListCollectionView(_entries);
            _entriesView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            _functionsView = new ListCollectionView(_functions);
        }

        /// <summary>
        /// Sends the script as Reference0 of a GET with ID Evaluate and returns only the first
        /// value, or an empty string when the response has no Value lines.
        /// </summary>
        public string Evaluate(string script)
        {
            var values = Debug(ShioriVerbs.Get, "Evaluate", script);

            return values.Length > 0 ? values[0] : string.Empty;
        }

        public void Refresh()
        {
            // Only variables are reloaded; RefreshVariables does not touch Functions.
            RefreshVariables();
        }

        /// <summary>
        /// _entries holds only the top-level entries; deeper names live in each parent's
        /// SubEntries.
        /// </summary>
        private ObservableCollection<Entry> _entries = new ObservableCollection<Entry>();
        private ObservableCollection<Function> _functions = new ObservableCollection<Function>();

        private readonly ListCollectionView _entriesView;
        private readonly ListCollectionView _functionsView;

        /// <summary>
        /// デバッグ対象が持つ変数の一覧を取得します。
        /// </summary>
        public ObservableCollection<Entry> Entries
        {
            get { return _entries; }
        }

        /// <summary>
        /// Entriesをソートして表示するビューです。
        /// </summary>
        public CollectionView EntriesView
        {
            get { return _entriesView; }
        }

        /// <summary>
        /// デバッグ対象が持つ関数の一覧を取得します。
        /// </summary>
        public ObservableCollection<Function> Functions
        {
            get { return _functions; }
        }

        /// <summary>
        /// Functionsを表示するビューです。
        /// </summary>
        public CollectionView FunctionsView
        {
            get { return _functionsView; }
        }

        /// <summary>
        /// For verb Put, id Variable and params {"a.b","1"} the request is "PUT DEBUG/1.0", "ID:
        /// Variable", "Reference0: a.b", "Reference1: 1" and a blank line that ends the headers. A
        /// verb outside the four cases returns null without sending anything.
        /// </summary>
        private string[] Debug(ShioriVerbs verb, string id, params string[] param)
        {
            StringBuilder sb = new StringBuilder();

            switch (verb)
            {
                case ShioriVerbs.Get:
                    sb.Append("GET");
                    break;
                case ShioriVerbs.Post:
                    sb.Append("POST");
                    break;
                case ShioriVerbs.Put:
                    sb.Append("PUT");
                    break;
                case ShioriVerbs.Delete:
                    sb.Append("DELETE");
                    break;
                default:
                    return null;
            }

            sb.AppendLine(" DEBUG/1.0");
            sb.AppendFormat("ID: {0}\r\n", id);

            for (int i = 0; i < param.Length; i++)
            {
                sb.AppendFormat("Reference{0}: {1}\r\n", i, param[i]);
            }

            sb.AppendLine();

            // Keying by the number after "Value" puts the results in numeric order whatever order
            // the lines arrive in; a repeated number makes Add throw.
            var values = new SortedList<int, string>();
            string response = Debug(sb.ToString());

            using (var reader = new StringReader(response))
            {
                // The first line is taken as the status line and skipped without being checked.
                reader.ReadLine(); // status
                while (reader.Peek() != -1)
                {
                    string line = reader.ReadLine();

                    if (!line.StartsWith("Value"))
                        continue;

                    // For "Value12: x", i is 7 and Substring(5, 2) gives "12"; the text after the
                    // first colon, trimmed, is the value, with each doubled backslash made single.
                    // A Value line with no colon or a non-numeric key throws.
                    int i = line.IndexOf(':');
                    int k = System.Convert.ToInt32(line.Substring(5, i - 5));

                    values.Add(k, line.Substring(i + 1).Trim().Replace(@"\\", @"\"));
                }
            }

            return values.Select(p => p.Value).ToArray();
        }

        /// <summary>
        /// True only while RefreshVariables fills Entries; both event handlers return early while
        /// it is set.
        /// </summary>
        private bool _updatingVariableInternal = false;

        /// <summary>
        /// 保持している変数の一覧をデバッグ対象から取得して、Entriesに設定します。
        /// </summary>
        private void RefreshVariables()
        {
            string[] variables = Debug(ShioriVerbs.Get, "Variables");

            _updatingVariableInternal = true;

            // Clearing and re-adding happen under the flag, so the target gets no DELETE or POST
            // for them.
            _entries.Clear();

            foreach (string variable in variables)
            {
                var names = variable.Substring(0, variable.IndexOf('\u0001')).Split('.');
                var values = variable.Substring(variable.IndexOf('\u0001') + 1).Split('\u0002');

                Entry entry = null, parent = null;
                var pool = _entries;

                // Walks or builds the path one name at a time, reusing a child with the same name
                // and otherwise creating one under the current parent whose SubEntries is watched
                // like the top level; after "a.b" and "a.c" both sit under one "a".
                for (int i = 0; i < names.Length; i++)
                {
                    if ((entry = pool.FirstOrDefault(p => p.Name == names[i])) == null)
                    {
                        entry = new Entry(names[i], parent);
                        entry.SubEntries.CollectionChanged += new NotifyCollectionChangedEventHandler(Variables_CollectionChanged);
                        pool.Add(entry);
                    }

                    parent = entry;
                    pool = entry.SubEntries;
                }

                // Only the last entry of the path gets the values and the property handler;
                // entries made only as path parts get neither.
                if (entry != null)
                {
                    entry.Values = values;
                    entry.PropertyChanged += new PropertyChangedEventHandler(Variable_PropertyChanged);
                }   
            }

            _updatingVariableInternal = false;
        }

        /// <summary>
        /// デバッグ対象で変数を作成します。
        /// </summary>
        /// <param name="entry">
        /// 作成する変数。
        /// </param>
        private void CreateVariable(Entry entry)
        {
            // The engine receives the full dotted name as Reference0 and the values from Reference1
            // on.
            var param = new List<string>();
            param.Add(entry.FullPath);
            param.AddRange(entry.Values);

            Debug(ShioriVerbs.Post, "Variable", param.ToArray());

            // Watching starts after the POST, so later edits of this entry go out as PUT.
            entry.PropertyChanged += new PropertyChangedEventHandler(Variable_PropertyChanged);
        }

        /// <summary>
        /// デバッグ対象で変数を更新します。
        /// </summary>
        /// <param name="variable">
        /// 更新する変数。
        /// </param>
        private void UpdateVariable(Entry variable)
        {
            var param = new List<string>();
            param.Add(variable.FullPath);
            param.AddRange(variable.Values);

            Debug(ShioriVerbs.Put, "Variable", param.ToArray());
        }

        /// <summary>
        /// デバッグ対象で変数を削除します。
        /// </summary>
        /// <param name="variable">
        /// 削除する変数。
        /// </param>
        private void DeleteVariable(Entry variable)
        {
            // Detaching before the DELETE stops a removed entry from sending updates; a delegate
            // built from the same method and instance matches the one that was added.
            variable.PropertyChanged -= new PropertyChangedEventHandler(Variable_PropertyChanged);

            Debug(ShioriVerbs.Delete, "Variable", variable.FullPath);
        }

        private void Variables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes made by RefreshVariables are ignored so the target is not sent back its own
            // variables.
            if (_updatingVariableInternal)
                return;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // sender may be the top level or any SubEntries; FullPath gives the target the
                    // entry's place in the tree either way.
                    foreach (Entry variable in e.NewItems)
                    {
                        CreateVariable(variable);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach(Entry variable in e.OldItems)
                    {
                        DeleteVariable(variable);
                    }
                    break;

                // For a replaced item, the old one is deleted on the engine before the new one is
                // created. A Reset (Clear) carries neither list, so it sends nothing.
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset:
                {
                    foreach (Entry variable in e.OldItems ?? new Entry[0])
                    {
                        DeleteVariable(variable);
                    }

                    foreach (Entry variable in e.NewItems ?? new Entry[0])
                    {
                        CreateVariable(variable);
                    }
                    break;
                }
            }
        }

        private void Variable_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_updatingVariableInternal)
                return;

            // Any property change sends a PUT with the full path and current Values; setting
            // Values raises Values and, when it changes, IsArray, so one edit can send two PUTs.
            UpdateVariable((Entry)sender);
        }

        #region IDebuggable メンバ

        /// <summary>
        /// A subclass sends the request text to the target and returns its whole response, whose
        /// first line Debug above skips as the status.
        /// </summary>
        public abstract string Debug(string request);
        public abstract void Dispose();

        #endregion
    }
}
