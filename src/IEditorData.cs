/*
 * Contract for rows the data editor reads and writes as CSV lines, with separate passes that move
 * localized texts in and out through a key-to-message map.
 */
using System.Collections.Generic;

/// <summary>
/// 資料編輯器(csv轉檔)用的資料介面
/// </summary>
public interface IEditorData
{
    IEditorData Clone();
    int DataEditorId();
    string DataEditorName();
    void SetData(IEditorData inOther);
    void ReadCsvLine(string inLine);
    string WriteCsvTitle();
    string WriteCsvLine();
    void ReadCsvLineLocalize(EditorLocalizeData inLocalizeDatas);
    void WriteCsvLineLocalize(ref Dictionary<string, baseLocalMessage> outLocalizeDatas);
}
