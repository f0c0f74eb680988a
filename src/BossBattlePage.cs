/*
 * Holds two stage UI references; Refresh has an empty body, so calling it changes nothing.
 */
using ZalviMex;
using UGui;
using UnityEngine;
using UnityEngine.UI;

public class BossBattlePage : MonoBehaviour
{
    #region Unity Editor
    public MainBattleStageUI MBStageUi;
    public MainBattleStageUI MBChapterUi;
    #endregion

    public void Refresh()
    {
        
    }
}
