/*
 * Base component for the other game modes: on Start it logs a screen view to analytics and plays
 * the InfoSP.MusicGameBase background track with the arguments true, true and 2f.
 */
using Obrivel;
using UnityEngine;
using Util;

namespace ZalviMex
{
    /// <summary>
    /// 其他模式基底腳本
    /// </summary>
    public class GameBaseMode : MonoBehaviour
    {
        /// <summary>
        /// 初始化
        /// </summary>
        private void Start()
        {
            GoogleAnalyticsSingleton.Instance.LogScreen();

            AudioSingleton.Instance.PlayBGM(InfoSP.MusicGameBase, true, true, 2f);
        }

        /// <summary>
        /// 更新任務時間
        /// </summary>
        private void RefreshDailyEvent()
        {
            if ((ManagerSave.Player.MissionClearTime - DateTimeHelper.DateTimeNow).TotalSeconds < 0)
            {
            }
        }
    }
}
