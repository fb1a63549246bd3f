/*
 * Keeps one process-wide settings instance that Load replaces from XML through XmlSerializer and
 * Save writes back. It stores window placement, layout sizes, recent project folders and the
 * debugger port. Load falls back to a new default instance when the file is missing, unreadable or
 * not valid for the type.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Xml.Serialization;

namespace Hosui
{
    /// <summary>
    /// 豊水の設定です。実行ファイルと同じフォルダの setting.xml に保存されます。
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Starts with defaults so Current can be used before any Load.
        /// </summary>
        private static Settings _current = new Settings();

        /// <summary>
        /// 現在の設定を取得します。
        /// </summary>
        public static Settings Current
        {
            get { return _current; }
        }

        /// <summary>
        /// 設定を読み込みます。ファイルが無いか読めない場合は既定の設定のままです。
        /// </summary>
        public static void Load(string path)
        {
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    // XmlSerializer reports malformed or mismatched XML as
                    // InvalidOperationException, which the filter below catches.
                    _current = (Settings)new XmlSerializer(typeof(Settings)).Deserialize(stream);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException)
            {
                // A failed load resets to defaults, discarding any settings loaded earlier.
                _current = new Settings();
            }
        }

        /// <summary>
        /// 設定を保存します。
        /// </summary>
        public static void Save(string path)
        {
            // File.Create overwrites an existing file. Errors are not caught here and reach the
            // caller.
            using (var stream = File.Create(path))
            {
                new XmlSerializer(typeof(Settings)).Serialize(stream, _current);
            }
        }

        /// <summary>
        /// XmlSerializer writes and reads only public properties with both get and set, so each
        /// setting needs both.
        /// </summary>
        public Point Location { get; set; }

        public Size Size { get; set; }

        public WindowState WindowState { get; set; }

        public double SideWidth { get; set; }

        public double MainRowHeight { get; set; }

        public double SideRowHeight { get; set; }

        /// <summary>
        /// 最近開いたプロジェクトのフォルダ。新しいものが先頭です。
        /// </summary>
        public ObservableCollection<string> RecentProjects { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// デバッガをアタッチする時に接続する localhost のポートです。
        /// </summary>
        public int DebugPort { get; set; } = 9821;
    }
}
