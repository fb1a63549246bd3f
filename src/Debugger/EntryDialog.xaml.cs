/*
 * Lets the user edit an existing Entry or create a new one. With Entry set, the window's
 * BindingGroup begins editing on load and is committed on OK or cancelled on Cancel; with Entry
 * null, OK builds a new Entry from the name and values text boxes for the caller to read back.
 */
using System.Windows;
using System.Linq;
using System.Windows.Controls;

namespace Hosui.Debugger
{
    /// <summary>
    /// EntryDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class EntryDialog : Window
    {
        public static readonly DependencyProperty EntryProperty =
            DependencyProperty.Register("Entry", typeof(Entry), typeof(EntryDialog));

        public EntryDialog()
        {
            InitializeComponent();
        }

        public Entry Entry
        {
            get { return (Entry)GetValue(EntryProperty); }
            set { SetValue(EntryProperty, value); }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (Entry != null)
                BindingGroup.CommitEdit();
            else
            {
                // Each line of the values box becomes one value, so "x\r\ny" gives {"x","y"} and
                // an entry that is an array.
                string[] lines = values.Text.Split('\n').Select(v => v.Trim()).ToArray();

                Entry = new Entry(name.Text, lines);
            }

            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (Entry != null)
                BindingGroup.CancelEdit();

            DialogResult = false;
        }

        private void EntryDialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (Entry != null)
                BindingGroup.BeginEdit();
        }
    }
}
