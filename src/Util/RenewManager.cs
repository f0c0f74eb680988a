/*
 * Central hub for renew notifications. It keeps one RenewRegistData per custom event name and one
 * per E_OwnerKind, created on first use by either a listener or a sender. Data sent before anyone
 * listens is therefore stored as LastData and replayed when a listener registers. Custom-name
 * entries and kind entries are looked up separately and never match each other.
 */
using System.Collections.Generic;

namespace Util
{
    public class RenewManager : Util.Framework
    {
        /// <summary>
        /// 註冊更新表
        /// </summary>
        public List<RenewRegistData> RegistDatas = new List<RenewRegistData>();
        /// <summary>
        /// 訂閱者
        /// </summary>
        /// <param name="inListener"></param>
        public void RegisterEvent(RenewListener inListener)
        {
	        // A custom listener is matched by name only; any other listener is matched by kind.
	        RenewRegistData data = inListener.CustomEvent ? 
                                        GetRegistData(inListener.EventName) :
                                        GetRegistData(inListener.EventKind);
            inListener.Owner = data;
            //通知初始化訊息
            if (null != data.LastData)
            {
                // Replays the stored data, so a listener created after the last send shows current
                // values at once.
                inListener.OnEventNotified(data.LastData);
            }
        }
        /// <summary>
        /// 取消訂閱
        /// </summary>
        public void UnRegisterEvent(RenewListener inListener)
        {
            // Setting Owner to null removes the listener from its entry's list; the entry and its
            // LastData stay.
            inListener.Owner = null;
        }
        /// <summary>
        /// 取得客製化登記的資料
        /// </summary>
        /// <param name="inEventName"></param>
        /// <returns></returns>
        public RenewRegistData GetRegistData(string inEventName)
        {
            // 檢查是否已存在
            RenewRegistData pdata = RegistDatas.Find(x => x.CustomEvent && x.EventName == inEventName);
            // RegistDatas is searched linearly, so each send or registration costs one pass over
            // all entries.
            if (null != pdata)
            {
                return pdata;
            }
            else
            {
                // 新增註冊資料區
                pdata = new RenewRegistData();
                pdata.EventName = inEventName;
                pdata.CustomEvent = true;
                pdata.EventKind = E_OwnerKind.None;
                RegistDatas.Add(pdata);
                return pdata;
            }
        }
        /// <summary>
        /// 取得指定登記的資料
        /// </summary>
        public RenewRegistData GetRegistData(E_OwnerKind inEventKind)
        {
            // 檢查是否已存在
            RenewRegistData pdata = RegistDatas.Find(x => x.CustomEvent == false && x.EventKind == inEventKind);
            if (null != pdata)
            {
                return pdata;
            }
            else
            {
                // 新增註冊資料區
                pdata = new RenewRegistData();
                pdata.EventName = string.Empty;
                pdata.CustomEvent = false;
                pdata.EventKind = inEventKind;
                RegistDatas.Add(pdata);
                return pdata;
            }
        }
        /// <summary>
        /// 發送客製化更新資料
        /// </summary>
        /// <param name="inEventName"></param>
        /// <param name="inData"></param>
        public void SendRenewData(string inEventName, RenewData inData)
        {
            RenewRegistData pdata = GetRegistData(inEventName);
            pdata.SendData(inData);
        }
        /// <summary>
        /// 發送資料更新
        /// </summary>
        public void SendRenewData(E_OwnerKind inEventKind, RenewData inData)
        {
            // Example: sending for E_OwnerKind.Coin with no listeners creates the Coin entry and
            // stores the data. A listener with EventKind Coin that registers later receives that
            // data immediately.
            RenewRegistData pdata = GetRegistData(inEventKind);
            pdata.SendData(inData);
        }
    }
}
