/*
 * Shows the shared message panel through CanvasControl and resets it on every show, so controls
 * left from an earlier use are hidden. Each public variant goes through the private Show, then
 * wraps or replaces the stored bool callback to pass on what its caller needs, such as the typed
 * text or the chosen count. A button answer first closes the panel and only then runs that
 * callback, so the callback can open a new box.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// The message panel: a title and a message with an OK button and, when it asks, a Cancel button, a text to type or a
    /// count to choose. Its buttons close it and then answer the callback.
    /// </summary>
    public class MessageBox : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/MessageBox";

        public enum E_MessageBoxTitle
        {
            Infomation,
            Notice,
            Question,
            Tips,
            Warning,
        }

        public Text TextTitle;
        public Text TextMessage;
        public Button ButtonOK;
        public Button ButtonCancel;
        public InputField InputMessage;
        public Text TextCount;
        public Button ButtonAdd;
        public Button ButtonMinus;
        public PlayerHaveUI PlayerHave;

        /// <summary>
        /// Receives true for OK and false for Cancel; the variants wrap their own callbacks into
        /// this one.
        /// </summary>
        private Action<bool> _callback;
        private int _count;
        private int _countMin;
        private int _countMax;
        /// <summary>
        /// Bounds and step of the count, set only by ShowCountMessage.
        /// </summary>
        private int _countStep;

        private void Awake()
        {
            ButtonOK.onClick.AddListener(() => Answer(true));
            ButtonCancel.onClick.AddListener(() => Answer(false));
            // SetCount clamps each step; with min 1, max 5 and step 2, Add shows 1, 3, 5 and then
            // stays at 5.
            ButtonAdd.onClick.AddListener(() => SetCount(_count + _countStep));
            ButtonMinus.onClick.AddListener(() => SetCount(_count - _countStep));
        }

        public static string TitleString(E_MessageBoxTitle inTitle)
        {
            // The key comes from the enum name; for example, Notice reads MessageBox_Title_Notice.
            return LocalizeManager.Instance.GetMessage("MessageBox_Title_" + inTitle);
        }

        public static MessageBox ShowMessage(E_MessageBoxTitle inTitle, string inMessage, Action inCallback = null)
        {
            return ShowMessage(TitleString(inTitle), inMessage, inCallback);
        }

        public static MessageBox ShowMessage(string inTitle, string inMessage, Action inCallback = null)
        {
            // Adapts the parameterless callback to the bool answer; the answer is ignored because
            // Cancel is hidden here.
            return Show(inTitle, inMessage, false, inResult =>
            {
                if (inCallback != null)
                    inCallback();
            });
        }

        public static MessageBox ShowConfirmMessage(E_MessageBoxTitle inTitle, string inMessage, Action<bool> inCallback, PlayerHaveUI.OwnerKindParam inOwnerKind = null)
        {
            return ShowConfirmMessage(TitleString(inTitle), inMessage, inCallback, inOwnerKind);
        }

        public static MessageBox ShowConfirmMessage(string inTitle, string inMessage, Action<bool> inCallback, PlayerHaveUI.OwnerKindParam inOwnerKind = null)
        {
            MessageBox box = Show(inTitle, inMessage, true, inCallback);
            // Runs after Show has cleared PlayerHave with null, so the owned amounts shown are the
            // ones passed here.
            box.PlayerHave.Refresh(inOwnerKind);
            return box;
        }

        /// <summary>
        /// OK answers the typed text; Cancel answers nothing.
        /// </summary>
        public static MessageBox ShowInputMessage(string inTitle, string inMessage, Action<string> inCallback, string inPlaceholder)
        {
            // Passes null and sets _callback afterwards, because the wrapper needs box to read the
            // typed text when OK is pressed.
            MessageBox box = Show(inTitle, inMessage, true, null);
            box._callback = inResult =>
            {
                if (inResult)
                    inCallback(box.InputMessage.text);
            };
            // Show hid the input field, so it is turned back on here and emptied, so text from an
            // earlier use does not carry over.
            UIHelper.SetActive(box.InputMessage, true);
            box.InputMessage.text = string.Empty;
            UIHelper.SetText(box.InputMessage.placeholder as Text, inPlaceholder);
            return box;
        }

        /// <summary>
        /// A count from inMin to inMax in steps of inStep; the buttons answer whether it was confirmed, and the count.
        /// </summary>
        public static MessageBox ShowCountMessage(E_MessageBoxTitle inTitle, string inMessage, int inMin, int inMax, int inStep, Action<bool, int> inCallback)
        {
            MessageBox box = Show(TitleString(inTitle), inMessage, true, null);
            box._callback = inResult => inCallback(inResult, box._count);
            box._countMin = inMin;
            box._countMax = inMax;
            box._countStep = inStep;
            // Show hid the count controls, so they are turned back on; the count then starts at
            // inMin.
            box.ShowCount(true);
            box.SetCount(inMin);
            return box;
        }

        private static MessageBox Show(string inTitle, string inMessage, bool inAsk, Action<bool> inCallback)
        {
            // If a box is already open, ShowPanel returns that same box, and the assignment below
            // replaces the earlier caller's callback, which then never runs.
            MessageBox box = CanvasControl.Instance.ShowPanel<MessageBox>(Name);
            box._callback = inCallback;
            UIHelper.SetText(box.TextTitle, inTitle);
            UIHelper.SetText(box.TextMessage, inMessage);
            // Cancel shows only when asking; input and count are hidden here, and the variants
            // that need them turn them back on.
            UIHelper.SetActive(box.ButtonCancel, inAsk);
            UIHelper.SetActive(box.InputMessage, false);
            box.ShowCount(false);
            box.PlayerHave.Refresh(null);
            return box;
        }

        private void ShowCount(bool inShow)
        {
            UIHelper.SetActive(TextCount, inShow);
            UIHelper.SetActive(ButtonAdd, inShow);
            UIHelper.SetActive(ButtonMinus, inShow);
        }

        private void SetCount(int inCount)
        {
            // Clamp keeps the count within the bounds even when a step overshoots them.
            _count = Mathf.Clamp(inCount, _countMin, _countMax);
            UIHelper.SetText(TextCount, _count.ToString());
        }

        private void Answer(bool inResult)
        {
            // Copied into a local before closing, so a box opened by the callback reuses this
            // panel and sets _callback without changing which callback receives this answer.
            Action<bool> callback = _callback;
            ClosePanel(() =>
            {
                if (callback != null)
                    callback(inResult);
            });
        }
    }
}
