/*
 * A dialog that shows a message, optionally in an editable input field, and reports the user's
 * choice through a callback. Refresh stores the callback and the original message. OK closes the
 * panel and passes true with the input field's text, or the original message when there is no
 * field. Cancel closes the panel and passes false with an empty string.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZalviMex.Define;
using UGui;

namespace ZalviMex
{
    public class EditorAnnouncePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/EditorAnnouncePanel";

        public InputField ItsInputField;

        public Text AnnounceText;
        public Button OkButton;
        public Button CancelButton;

        private Action<bool, string> mCallback;
        private string mDefaultMsg;

        public void Refresh(string inMessage, Action<bool, string> inCallback = null)
        {
            // Each Refresh replaces the callback set by any earlier call.
            mCallback = inCallback;
            mDefaultMsg = inMessage;

            UIHelper.SetText(AnnounceText, inMessage);
            if (ItsInputField != null)
            {
                ItsInputField.text = inMessage;
            }
        }

        public void OnButtonOkClicked()
        {
            // The panel is closed before the callback runs.
            ClosePanel();
            // The input field's current text, which the user may have edited, takes priority over
            // the message passed to Refresh.
            var iMsg = ItsInputField != null ? ItsInputField.text : mDefaultMsg;
            if (mCallback != null)
            {
                mCallback(true, iMsg);
            }
        }

        public void OnButtonCancelClicked()
        {
            ClosePanel();
            if (mCallback != null)
            {
                mCallback(false, string.Empty);
            }
        }
    }
}
