/*
 * Drives one pet in a room. Inital stores the character and friend flag, places the pet, shows the
 * friend name only for friend pets, and sets the mood icon; call it before the other methods,
 * since they read Character. A click on a Reward pet claims a server reward and then marks it
 * Recent. A click on a NotFriend pet opens PetInteractivePanel, set up for a friend's room when a
 * FriendPetRoomPanel is among its parents.
 */
using UGui;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;

/// <summary> 客廳裡的一隻寵物：模型、閒逛、心情、聊天泡泡與來訪好友的名字 </summary>
public class PetInBase : MonoBehaviour
{
    public enum FriendFlag { NotFriend, Recent, Reward }

    public Button ButtonPet;
    public EnumIcon MoodIcon;
    public Canvas MoodCanvas;
    public Text FriendNameText;
    public PetChatUI PetChat;

    private PetWanderScript _wander;

    public unitCharacter Character { get; protected set; }
    public FriendFlag IsFriend { get; protected set; }

    /// <summary>
    /// Cached after the first lookup; Animation and MeshRenderer below search the children on every
    /// read.
    /// </summary>
    public PetWanderScript Wander { get { return _wander ?? (_wander = GetComponent<PetWanderScript>()); } }
    public SkeletonAnimation Animation { get { return GetComponentInChildren<SkeletonAnimation>(); } }
    public MeshRenderer MeshRenderer { get { return GetComponentInChildren<MeshRenderer>(); } }

    public void Inital(Vector3 inPos, unitCharacter inCharacter, string inFriendName, FriendFlag inFlag)
    {
        Character = inCharacter;
        IsFriend = inFlag;
        SetPosition(inPos);
        UIHelper.SetText(FriendNameText, inFriendName);
        // Hidden for NotFriend, shown for Recent and Reward.
        UIHelper.SetActive(FriendNameText, inFlag != FriendFlag.NotFriend);
        RefreshMood();
    }

    public void SetPosition(Vector3 inPos)
    {
        transform.localPosition = inPos;
    }

    /// <summary> 依角色(含裝扮)重新載入模型 </summary>
    public void UpdateSourceLoader()
    {
        SourceLoader loader = GetComponentInChildren<SourceLoader>();
        // art is read before the null check, so Character must be set even when no SourceLoader
        // exists.
        ArtSources art = Character.CosplayArtSource();
        if (loader != null)
        {
            loader.SetLoader(SourceLoader.E_SourceType.SpineData, art.Module.SpineName, art.Module.SkinName);
        }
    }

    public void RefreshMood()
    {
        UIHelper.SetEnum(MoodIcon, (int)Character.Mood);
    }

    /// <summary> 心情與名字畫在模型上面 </summary>
    public void Resort()
    {
        MeshRenderer render = MeshRenderer;
        if (MoodCanvas == null || render == null)
        {
            return;
        }
        MoodCanvas.overrideSorting = true;
        MoodCanvas.sortingLayerID = render.sortingLayerID;
        // One above the model's order, so an order of 10 gives the canvas 11 on the same layer.
        MoodCanvas.sortingOrder = render.sortingOrder + 1;
    }

    public void ShowChatRandom()
    {
        PetChat.ShowChat(Character.GetRandomChat());
    }

    public void ReceiveExitChat()
    {
        PetChat.HideChat();
    }

    /// <summary> 點寵物：來訪好友留下的禮物就領取，自己的寵物(或好友房間的寵物)就打開互動介面 </summary>
    public void OnButtonPetClicked()
    {
        // Recent pets match neither branch, so clicking them does nothing.
        if (IsFriend == FriendFlag.Reward)
        {
            ManagerConnect.Friend.WhoComingRward(inJson =>
            {
                // On a failed check the flag stays Reward, so the next click asks the server
                // again.
                if (!ManagerInfo.ServerCallbackCheck(LocalizeManager.Instance.GetMessage("EventObj_Error"), inJson))
                    return;
                IsFriend = FriendFlag.Recent;
                Util.EventHelper.GetRewardAndShowPanel(inJson, "FriendWhoComingReward");
            });
        }
        else if (IsFriend == FriendFlag.NotFriend)
        {
            var panel = CanvasControl.Instance.ShowPanel<PetInteractivePanel>(PetInteractivePanel.Name);
            if (GetComponentInParent<FriendPetRoomPanel>() != null)
                panel.ResetFriendPet(this);
            else
                panel.ResetPet(this);
        }
    }
}
