namespace Hosui.TextEditor
{
    /// <summary>
    /// SHIORIから見た設定ファイルやスクリプトファイルの表現です。
    /// </summary>
    public interface IEditableFile
    {
        /// <summary>
        /// フルパスを取得します。
        /// </summary>
        string FullPath { get; }

        /// <summary>
        /// ファイル名を取得します。
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// 編集画面を取得します。
        /// </summary>
        Controls.CodeEditorControl Editor { get; }

        /// <summary>
        /// ファイルが変更されていれば<c>true</c>を返します。
        /// </summary>
        bool IsModified { get; }

        /// <summary>
        /// ファイルを読み込み、開きます。
        /// </summary>
        /// <param name="path">ファイルのパス。</param>
        /// <returns>読み込みに成功すれば<c>true</c>が、失敗すれば<c>false</c>が返ります。</returns>
        bool LoadFile(string path);

        /// <summary>
        /// ファイルを保存します。
        /// </summary>
        /// <returns>保存に成功すれば<c>true</c>が、失敗すれば<c>false</c>が返ります。</returns>
        bool SaveFile();
    }
}
