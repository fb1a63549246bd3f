using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace Hosui.Debugger
{
    #region Enum

    /// <summary>
    /// SHIORI/3.0 メソッドをを表現します。
    /// </summary>
    public enum ShioriVerbs
    {
        /// <summary>
        /// GET
        /// </summary>
        Get,

        /// <summary>
        /// POST
        /// </summary>
        Post,

        /// <summary>
        /// PUT
        /// </summary>
        Put,

        /// <summary>
        /// DELETE
        /// </summary>
        Delete,

        /// <summary>
        /// NOTIFY
        /// </summary>
        Notify
    }

    /// <summary>
    /// 入力モードを表します。
    /// </summary>
    public enum CommandMode
    {
        /// <summary>
        /// エコーと同じ。
        /// </summary>
        Echo,

        /// <summary>
        /// コマンド。
        /// </summary>
        Command
    }

    #endregion

    /// <summary>
    /// デバッグソースを表現します。
    /// </summary>
    public interface IDebuggable : IDisposable
    {
        /// <summary>
        /// スクリプトを評価します。
        /// </summary>
        /// <param name="script">評価するスクリプト。</param>
        /// <returns>評価の結果。</returns>
        string Evaluate(string script);

        /// <summary>
        /// 表示を更新します。
        /// </summary>
        void Refresh();

        /// <summary>
        /// Shared source of script entries; EntriesView is expected to be a view over this same
        /// collection, so views stay in step with it.
        /// </summary>
        ObservableCollection<Entry> Entries { get; }

        /// <summary>
        /// View for sorting and filtering Entries without reordering the collection itself.
        /// </summary>
        CollectionView EntriesView { get; }

        /// <summary>
        /// Shared source of script functions; FunctionsView is expected to be a view over this same
        /// collection.
        /// </summary>
        ObservableCollection<Function> Functions { get; }

        /// <summary>
        /// View for sorting and filtering Functions without reordering the collection itself.
        /// </summary>
        CollectionView FunctionsView { get; }
    }
}
