using UnityEngine;
using UtilManager;
using BattleSDK;
using GameSDK;
using GameSDK.ResData;
using GameSDK.NetworkData;
using UGui;

public class EventHintData
{
    /// <summary>
    /// Starts at -1 rather than 0 until a hint kind is assigned.
    /// </summary>
    public int hintkind = -1;
    public float fdist;
    // 提示框位置方面 是否在右方 因为有时候在左右边会有变回
    public bool bRight;
    public Vector3 EventObjTrans = new Vector3(); // 这是event Item 的中心位置 方便计算
}
