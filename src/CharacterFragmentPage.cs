/*
 * Drives the fragment tab of the character screen. The list reports its focused icon through
 * OnFocusNotify, which refreshes the info view and shows the detail button only when the fragment
 * resolves to a character. The training and summon buttons read the list's focused character id,
 * check the saved player data, ask for confirmation and then send a training request or start a
 * summon. A successful training response updates the saved character and opens a training display
 * panel. The panel's callback hands the response to the info view, and the info view's callback
 * applies the destroyed items.
 */
using ZalviMex;
using ZalviMex.NetworkData;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class CharacterFragmentPage : MonoBehaviour
{
    public CharacterFragmentInfoUI InfoUi;
    public CharacterFragmentListUI ListUi;
    public Button ButtonDetail;

    private void Awake()
    {
        // The list calls back into this page whenever its focus changes. Without this hookup, the
        // info view and the detail button would never update.
        ListUi.OnFocusNotify = OnFocusNotify;
    }

    public void Refresh()
    {
        ListUi.Refresh();
        // Every refresh asks the tutorial manager to start the fragment tutorial; whether it runs
        // is decided by TutorialManager.
        FrameworkManager.GetFramework<TutorialManager>().StartTutorial(E_TutorialFlag.Fragment);
    }

    public void OnFocusNotify(CharacterFragmentIcon inIcon)
    {
        // A null icon clears the info view; otherwise the icon's fragment data is shown.
        InfoUi.Refresh(inIcon == null ? null : inIcon.FragmentData);
        unitCharacter focusCharacter = (inIcon == null ? null : inIcon.FragmentData.GetCharacter());
        // Detail is offered only when GetCharacter returns a character, the same check
        // OnButtonDetailClicked repeats at click time.
        UIHelper.SetActive(ButtonDetail, focusCharacter != null);
    }

    public void OnRenewFragment()
    {
        // Fragment updates that arrive before the list is initialised are ignored, and the list is
        // built by the page's own Refresh instead.
        if (ListUi.Initialized)
        {
            ListUi.Refresh();
        }
    }

    public void OnButtonTrainingClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        int targetId = ListUi.FocusCharacterId;
        // Training requires a positive id for a character the player already owns; summon uses the
        // opposite ownership check.
        if (targetId <= 0 || ManagerSave.Player.FindCharacter(targetId) == null)
        {
            return;
        }
        CharacterFragmentData fragment = ManagerSave.Player.CharacterFragments.Find(x => x.character_id == targetId);
        // A missing fragment record, or one not flagged Trainingable, ends the click with no
        // message.
        if (fragment == null || fragment.Trainingable == false)
        {
            return;
        }
        // The confirmation dialog appears only once the fragment tutorial is finished; during the
        // tutorial the request is sent directly below.
        if (FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Fragment))
        {
            string fotmatMessage = LocalizeManager.Instance.GetMessage("Question_Training");
            string content;
            // The localized question text receives the fragment's TrainingCount as its first
            // format argument.
            content = string.Format(fotmatMessage, fragment.Info.TrainingCount);
            MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, content, inResult =>
            {
                if (inResult == false)
                {
                    return;
                }
                RequestTraining(targetId);
            }, new PlayerHaveUI.OwnerKindParam {
                Kind = E_OwnerKind.CharacterFragment,
                Id = targetId
            });
            return;
        }
        RequestTraining(targetId);
    }

    public void RequestTraining(int inTargetId)
    {
        ManagerConnect.Character.RequestTrainingCharacter(inTargetId, (inSuccess, inResponse) =>
        {
            if (inSuccess == false)
            {
                return;
            }
            // The character is looked up before UpdateCharacter, so the panel receives what
            // FindCharacter returned before the server's character was applied.
            unitCharacter oldCharacter = ManagerSave.Player.FindCharacter(inTargetId);
            ManagerSave.Player.UpdateCharacter(inResponse.character);
            TrainingShowPanel panel = CanvasControl.Instance.ShowPanel<TrainingShowPanel>("UGuiPrefabs/TrainingShowPanel");
            if (panel != null)
            {
                // Destroys are applied only at the end of this nested chain: first the panel calls
                // back, then InfoUi.OnTrainingResponse calls back.
                panel.Refresh(oldCharacter ,inResponse.Action, () =>
                {
                    var logParam = new LogParam
                    {
                        Event = string.Empty,
                        Action = "Fragment LevelParam Character",
                        Label = string.Empty,
                        Value = 0,
                    };
                    InfoUi.OnTrainingResponse(inResponse, () =>
                    {
                        ManagerSave.Player.UpdateDestroys(inResponse.destroy, logParam);
                    });
                });
            }
        });
    }

    public void OnButtonSummonClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        int targetId = ListUi.FocusCharacterId;
        // Summon is the reverse of training and requires that the player does not yet own the
        // character.
        if (targetId <= 0 || ManagerSave.Player.FindCharacter(targetId) != null)
        {
            return;
        }
        CharacterFragmentData fragment = ManagerSave.Player.CharacterFragments.Find(x => x.character_id == targetId);
        if (fragment == null || fragment.Summonable == false)
        {
            return;
        }
        string fotmatMessage = LocalizeManager.Instance.GetMessage("Question_Summon");
        string content;
        content = string.Format(fotmatMessage, fragment.Info.SummonCount);
        MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, content, inResult =>
        {
            if (inResult == false)
            {
                return;
            }
            // The summon itself is delegated to ManagerSave.DoSummon with no completion callback.
            ManagerSave.DoSummon(targetId, null);
        }, new PlayerHaveUI.OwnerKindParam
        {
            Kind = E_OwnerKind.CharacterFragment,
            Id = targetId
        });
    }

    public void OnButtonDetailClicked()
    {
        if (ListUi.FocusIcon == null)
        {
            return;
        }
        // The character is resolved again at click time rather than relying on the button's
        // visibility.
        unitCharacter focusCharacter = ListUi.FocusIcon.FragmentData.GetCharacter();
        if (focusCharacter == null)
        {
            return;
        }
        CharacterDetailPanel panel = CanvasControl.Instance.ShowPanel<CharacterDetailPanel>("UGuiPrefabs/CharacterDetailPanel");
        if (panel != null)
        {
            panel.Refresh(focusCharacter);
        }
    }
}
