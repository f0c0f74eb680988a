/*
 * Awake stores this component in the static GameUI; a later one replaces it.
 */
using UnityEngine;

/// <summary> 事件場景的 UI：章節標題看板 </summary>
public class ManagerUI : MonoBehaviour
{
    public static ManagerUI GameUI;

    public Panel_ChapterTitle ChapterTitlePanel;

    void Awake()
    {
        GameUI = this;
    }
}
