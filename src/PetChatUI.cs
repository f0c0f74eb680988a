/*
 * Shows a chat bubble with the given text and hides it again after ShowChatSeconds, using a
 * coroutine.
 */
using DG.Tweening;
using ZalviMex.NetworkData;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PetChatUI : MonoBehaviour
{
    public Text TextChat;
    public float ShowChatSeconds = 3f;

    public PetChatUI()
    {

    }

    /// <summary> 顯示聊天泡泡，數秒後自動收起 </summary>
    public void ShowChat(string inMessage)
    {
        // Hiding first stops any earlier hide coroutine, so each new message gets the full display
        // time.
        HideChat();
        gameObject.SetActive(true);
        UGui.UIHelper.SetText(TextChat, inMessage);
        // The coroutine starts after SetActive(true) because Unity cannot start coroutines on an
        // inactive object.
        StartCoroutine(ProcessHideChat());
    }

    public void HideChat()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    IEnumerator ProcessHideChat()
    {
        yield return new WaitForSeconds(ShowChatSeconds);
        gameObject.SetActive(false);
    }
}
