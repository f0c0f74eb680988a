/*
 * Defines the shared lifecycle of the mini games. SetData stores the default result, duration,
 * parsed parameters and end callback, and GameInit binds the panel. Each subclass starts play in
 * GameStart and reports through GetResult and GetValue. GameEnd invokes the stored callback, so
 * subclasses call it once their own end work is done.
 */
using UnityEngine;
using System.Collections.Generic;
using Obrivel;
using DG.Tweening;

namespace ZalviMex
{
    public abstract class LittleGameBase : MonoBehaviour
    {
        protected eLittleGameResult MyResult;
        protected float Duration;
        protected List<int> Values;

        protected bool IsPlaying;

        protected System.Action EndEvent;

        protected LittleGamePanel RootPanel;
       
        public abstract int GetValue();
        public abstract void GameStart();
        public abstract void ClosePanel();

        public eLittleGameResult GetResult()
        {
            return MyResult;
        }

        public virtual void SetData(float inTime, JSONObject inParam, System.Action inCallback)
        {
            // The result starts as Bad each time data is set, so a game that never processes a
            // result reports Bad.
            MyResult = eLittleGameResult.Bad;
            Duration = inTime;
            // Subclasses override SetParam to read extra fields after the base has filled Values.
            SetParam(inParam);
            EndEvent = inCallback;
        }

        protected virtual void SetParam(JSONObject inParam)
        {
            Values = new List<int>();
            // Without a "Values" field the list stays empty rather than null.
            if (!inParam.HasField("Values"))
            {
                return;
            }
            JSONObject list = inParam["Values"];
            for (int i = 0; i < list.Count; ++i)
            {
                Values.Add(list[i].IntNum);
            }
        }

        // 每次視需求創Chick生出來的話,在生出來的時候做初始化預留
        public virtual void GameInit(LittleGamePanel inPanel)
        {
            RootPanel = inPanel;
        }

        protected virtual void GameEnd()
        {
            if (EndEvent != null)
            {
                EndEvent();
            }
        }

        // 讓各個遊戲決定是否跳過等待結束（晚點才彈出獎勵的念頭)
        public virtual bool AutoReturn { get { return true; } }

        // 遊戲第二階段
        public virtual void DoManualReturn()
        {
        }
    }
}
