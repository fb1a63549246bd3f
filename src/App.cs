/*
 * Loads settings from setting.xml beside the executable at startup, registers syntax-highlighting
 * definitions from that folder, and saves settings back on exit. Any unhandled UI-thread exception
 * shows an error box, with a specific message when the TextEditor assembly is missing, then shuts
 * down.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using ICSharpCode.TextEditor.Document;


namespace Hosui
{
    /// <summary>
    ///App
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set in OnStartup; OnExit saves only if it is non-empty, so an exit before it was set
        /// skips saving.
        /// </summary>
        string _path;

        protected override void OnStartup(StartupEventArgs e)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            string appDir = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            _path = Path.Combine(appDir, "setting.xml");
            Settings.Load(_path);

            HighlightingManager.Manager.AddSyntaxModeFileProvider(
                new FileSyntaxModeProvider(appDir));
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (!string.IsNullOrEmpty(_path))
            {
                Settings.Save(_path);
            }
        }

        /// <summary>
        /// 未処理ハンドラ
        /// </summary>
        void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // ICSharpCode.TextEditor.dllがいる？
            if (e.Exception is System.IO.FileNotFoundException &&
                ((System.IO.FileNotFoundException)e.Exception).FileName.StartsWith("ICSharpCode.TextEditor"))
            {
                MessageBox.Show(
                    "ICSharpCode.TextEditor.dll が必要になります。下記のページからダウンロードしてください。\n\n" +
                    "ic#code http://www.icsharpcode.net/OpenSource/SD",
                    "豊水", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                MessageBox.Show("内部エラーが発生しました。", "豊水", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // Marking it handled stops the default crash, and Shutdown then ends the app through
            // OnExit, so settings are still saved.
            e.Handled = true;
            Shutdown();
        }
    }
}
