/*
 * Defines the application's routed commands as single static instances, each exposed through a
 * read-only property so windows can bind to them and attach handlers. The static constructor gives
 * StartDebug the F5 key and OpenProject Ctrl+Shift+O; the other commands have no key gesture.
 */
using System.Windows.Input;

namespace Hosui.Input
{
    public static class Commands
    {
        static Commands()
        {
            // Static field initializers run before this body, so the commands exist when their
            // gestures are added.
            _startDebug.InputGestures.Add(new KeyGesture(Key.F5));
            _openProject.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Control | ModifierKeys.Shift));
        }

        /// <summary>
        /// Handlers match on the command instance, so code must use these properties rather than
        /// create commands with the same names.
        /// </summary>
        private static readonly RoutedCommand _startDebug = new RoutedCommand("StartDebug", typeof(Commands));
        private static readonly RoutedCommand _pauseDebug = new RoutedCommand("PauseDebug", typeof(Commands));
        private static readonly RoutedCommand _stopDebug = new RoutedCommand("StopDebug", typeof(Commands));
        private static readonly RoutedCommand _restartDebug = new RoutedCommand("RestartDebug", typeof(Commands));
        private static readonly RoutedCommand _attachDebug = new RoutedCommand("AttachDebug", typeof(Commands));

        private static readonly RoutedCommand _openProject = new RoutedCommand("OpenProject", typeof(Commands));
        private static readonly RoutedCommand _saveAll = new RoutedCommand("SaveAll", typeof(Commands));
        private static readonly RoutedCommand _closeTab = new RoutedCommand("CloseTab", typeof(Commands));

        private static readonly RoutedCommand _recentProject = new RoutedCommand("RecentProject", typeof(Commands));

        public static RoutedCommand StartDebug
        {
            get { return _startDebug; }
        }

        public static RoutedCommand PauseDebug
        {
            get { return _pauseDebug; }
        }

        public static RoutedCommand StopDebug
        {
            get { return _stopDebug; }
        }

        public static RoutedCommand RestartDebug
        {
            get { return _restartDebug; }
        }

        public static RoutedCommand AttachDebug
        {
            get { return _attachDebug; }
        }

        public static RoutedCommand OpenProject
        {
            get { return _openProject; }
        }

        public static RoutedCommand SaveAll
        {
            get { return _saveAll; }
        }

        public static RoutedCommand CloseTab
        {
            get { return _closeTab; }
        }

        public static RoutedCommand RecentProject
        {
            get { return _recentProject; }
        }
    }
}
