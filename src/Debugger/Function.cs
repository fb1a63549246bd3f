using System.Collections.Specialized;

namespace Hosui.Debugger
{
    /// <summary>
    /// デバッグ対象が持つ関数を表現します。
    /// </summary>
    public class Function
    {
    }

    public abstract partial class AbstractModule
    {
        /// <summary>
        /// Nothing changes Functions and no DEBUG/1.0 request names a function, so nothing is sent.
        /// </summary>
        private void Functions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
    }
}
