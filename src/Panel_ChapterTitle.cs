/*
 * Shows a chapter title card: the panel fades in, the title line and its tween animation play, and
 * then both are reversed after set delays. Awake fills in any references that were left
 * unassigned. BoardOpen runs the timed sequence and then hands off to BoardClose.
 */
using System.Collections.Generic;
using UGui;
using UnityEngine;

public class Panel_ChapterTitle : MonoBehaviour
{
    public UILabel ChapterNo;
    public UILabel TitleText;

    public TweenAlpha ShowMain;
    public CS_TweenPlayer AnimPlayer;

    public GameObject TitleLine;

    public float ShowMainDelay = 0.2f;
    public float ShowAnimDelay = 1.5f;
    public float CloseDelay = 0.5f;

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Inspector references take priority. Otherwise the labels are found among the children by
    /// name, and the tweens come from this same object. The title line starts hidden so that it
    /// only appears partway through the sequence.
    /// </summary>
    void Init()
    {
        //use ref first, otherwise search by name
        if (ChapterNo == null){
            ChapterNo = GeneralUtility.GetTypeInChildren<UILabel>(this.transform, "ChapterNo");
        }
        if (TitleText == null){
            TitleText = GeneralUtility.GetTypeInChildren<UILabel>(this.transform, "TitleText");
        }
        if (ShowMain == null) {
            ShowMain = GetComponent<TweenAlpha>();
        }
        if (AnimPlayer == null) {
            AnimPlayer = GetComponent<CS_TweenPlayer>();
        }

        UIHelper.SetActive(TitleLine, false);
    }

    public void BoardOpen(System.Action inCallback = null)
    {
        StartCoroutine(LateBoardOpen(inCallback));
    }

    /// <summary>
    /// With the default delays, the line and animation start 0.2 s after the fade, and closing
    /// begins 1.5 s after that. The callback runs as soon as closing is started, not after the
    /// close sequence finishes.
    /// </summary>
    System.Collections.IEnumerator LateBoardOpen(System.Action inCallback = null)
    {
        if (ShowMain != null){
            ShowMain.PlayForward();
        }

        yield return new WaitForSeconds(ShowMainDelay);

        UIHelper.SetActive(TitleLine, true);
        if (AnimPlayer != null) {
            AnimPlayer.PlayForward();
        }

        yield return new WaitForSeconds(ShowAnimDelay);
        BoardClose();

        if (inCallback != null) inCallback();
    }

    public void BoardClose()
    {
        StartCoroutine(LateBoardClose());
    }

    /// <summary>
    /// Closes in the reverse order of opening: the animation first, then the fade once CloseDelay
    /// has passed.
    /// </summary>
    System.Collections.IEnumerator LateBoardClose()
    {
        if (AnimPlayer != null)
        {
            AnimPlayer.PlayReverse();
        }

        yield return new WaitForSeconds(CloseDelay);

        if (ShowMain != null)
        {
            ShowMain.PlayReverse();
        }
    }

    /// <summary>
    /// content goes to the ChapterNo label and title goes to the TitleText label; a missing label
    /// is skipped.
    /// </summary>
    public void SetContentMessage(string title, string content)
    {
        if (ChapterNo != null) {
            ChapterNo.text = content;
        }
        if (TitleText != null) {
            TitleText.text = title;
        }
    }
}
