/*
 * Holds one add-function record. NewAddFunc looks up its JSON by data id and keeps it, and
 * BaseAtk, Chances and Buff read the "baseValue", "chances" and "buff" fields from that JSON on
 * every access.
 */
using System;
using JsonFx;

public class _baseAddFunc
{
    public _baseAddFunc()
    {
    }

    #region 変数
    public _baseInfo AddFuncInfo { get; set; }

    public E_AddFuncType FuncType { get; set; }

    public DateTime JoinTime { get; set; }

    private JSONObject _base = new JSONObject();
    #endregion

    public void NewAddFunc(string _DataID)
    {
        this.AddFuncInfo = new _baseInfo();

        this.AddFuncInfo.SSID = string.Empty;

        // When no record is found, the method returns with a fresh AddFuncInfo whose DataID is
        // unset, and _base keeps its earlier JSON.
        var _json = Sys_Data.FindOneByID(E_Data.AddFunc, _DataID);
        if (_json == null)
        {
            return;
        }

        this.SetAddFunc(_json);
        this._base = _json;
        this.AddFuncInfo.DataID = _DataID;
        this.AddFuncInfo.SSID = string.Empty;
    }

    public void SetAddFunc(JSONObject _json)
    {
    }

    #region プラスパラメータ
    public Int32 BaseAtk
    {
        get
        {
            int _ret = 0;
            _ret = _base["baseValue"].IntNum;
            return _ret;
        }
    }

    public Int32 Chances
    {
        get
        {
            int _ret = 0;
            _ret = _base["chances"].IntNum;
            return _ret;
        }
    }
    #endregion

    #region かけパラメータ
    public float Buff
    {
        get
        {
            float _ret = 0;
            _ret = (float)_base["buff"].n;
            return _ret;
        }
    }
    #endregion
}
