/*
 * Keeps a team of pet models, plus an optional friend pet, on screen and reorders their drawing
 * every frame. SetTeamMembers builds Members from a character list, while AddFriendMember and
 * RemoveFriendMember manage the single Friend. Each of these refreshes TotalMembers, which is the
 * list Update sorts by drag state and height to assign renderer sorting orders. The skin-change
 * and pet events registered in Awake either reload one model or trigger random animations, and
 * OnDestroy unregisters both.
 */
using System;
using System.Collections.Generic;
using ZalviMex;
using UGui;
using UnityEngine;
using Util;

public class TeamMembers : MonoBehaviour
{
    public PetInBase PetInBasePrefab;
    private Vector3 DefaultPos;

    public GameObject CharacterButtonRoot;
    public UIButton UIButtonPrefab;

    public GameObject ParentPanel;
    public int SortOrderStart;
    public float updatelayertime = 0.1f;

    /// <summary>
    /// True while Friend holds a pet added by AddFriendMember and not yet removed.
    /// </summary>
    private bool bFriendMemberExits;

    public List<PetInBase> Members
    {
        get;
        protected set;
    }

    public Vector3 DefaultPosition{
        get{
            return DefaultPos;
        }
    }

    public List<UIButton> UiButtons
    {
        get;
        protected set;
    }

    public List<PetInBase> TotalMembers {
        get;
        protected set;
    }

    public PetInBase Friend;


    /// <summary>
    /// Win appears twice in this list, so a random pick chooses Win two times in three and Buff one
    /// time in three.
    /// </summary>
    [Header("Pet Interactive")]
    public List<E_Anim> RandomAnim = new List<E_Anim>(){ E_Anim.Win, E_Anim.Buff, E_Anim.Win };
    /// <summary>
    /// Percentage passed to BattleHelper.RandomRange100 for each member when a random animation is
    /// triggered.
    /// </summary>
    public int RandomDoAnim = 50;
        
    private void OnDestroy()
    {
        if (ManagerSave.Player != null)
        {
            ManagerSave.Player.UnRegisterChangeSkinEvent(ReceiveCharacterChangeEvent);
        }
        FrameworkManager.Instance.UnRegisterEvent("PetEventFlag", this);
    }

    private void Awake()
    {
        // The prefab's local position becomes the start position handed to every pet's Inital.
        DefaultPos = PetInBasePrefab.transform.localPosition;

        if (ManagerSave.Player != null)
        {
            ManagerSave.Player.RegiesterChangeSkinEvent(ReceiveCharacterChangeEvent);
        }
        FrameworkManager.Instance.RegisterEvent("PetEventFlag", this, ReceivePetInteractiveEvent);
    }
        

    private void Update()
    {
        UpdateMemberSorting();
    }

    /// <summary>
    /// Does nothing until TotalMembers exists, that is, until SetTeamMembers or a friend change has
    /// run.
    /// </summary>
    void UpdateMemberSorting(){
        if (TotalMembers == null) return;

        if (TotalMembers.Count > 0) {
            // Dragged pets sort last. The rest sort by descending y, so y 100 comes before y 50,
            // and pets lower on screen get higher sorting orders.
            TotalMembers.Sort((PetInBase a, PetInBase b) => {
                // dragging must be the last
                if (a.Wander.Draging && !b.Wander.Draging)   return 1;
                if (b.Wander.Draging && !a.Wander.Draging)   return -1;
                //Sort by y value (the bigger in front of the smalller)
                int mul = -1; //makes z negative (minus) = the smaller in first, the bigger behind
                return(mul * a.transform.localPosition.y.CompareTo(b.transform.localPosition.y));
            });
        }

        // Orders are handed out from SortOrderStart upward, and a pet with a MoodCanvas takes two.
        // With a start of 10, a first pet with a mood canvas gets 10 and the next pet gets 12.
        int depth = SortOrderStart;

        foreach(PetInBase each in TotalMembers){
            MeshRenderer render = each.MeshRenderer;
            if (render == null) continue;

            //要修這個layer是因為這個用了自定義shader(2d light)他是自己處理z軸的
            render.gameObject.layer = this.gameObject.layer;

            //設定sorting
            Canvas c = ParentPanel.GetComponent<Canvas>();
            if (c != null) {
                render.sortingLayerID = c.sortingLayerID;
            }

            render.sortingOrder = depth;

            each.Resort();

            // Moves the transform to the end of its siblings, so the hierarchy order follows the
            // same sorted sequence.
            each.transform.SetAsLastSibling();

            depth += (each.MoodCanvas == null) ? 1 : 2; //過大長度不影響
        }
        // Refreshes canvases immediately so the new orders apply in this frame.
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Any existing friend is removed first, so at most one friend pet exists at a time. inGet
    /// selects the Reward flag; otherwise the flag is Recent.
    /// </summary>
    public void AddFriendMember(int inCharacterId, string inFriendName, bool inGet, int cosplayId)
    {
        if (bFriendMemberExits) {
            RemoveFriendMember();
        }

        unitCharacter data = new unitCharacter();
        data.SetData(inCharacterId);
        data.CosplayId = cosplayId;

        Friend = gameObject.AddComponentInChildren(PetInBasePrefab);
        Friend.Inital(DefaultPos, data, inFriendName, inGet ? PetInBase.FriendFlag.Reward : PetInBase.FriendFlag.Recent);
        bFriendMemberExits = true;

        Friend.name = "PetInBase_Friend_"+data.DataID;
        Friend.ButtonPet.name = "ButtonPet_Friend_"+data.DataID;

        Friend.UpdateSourceLoader();
        UpdateTotalMembers();
    }

    public void RemoveFriendMember()
    {
        if (!bFriendMemberExits) return;

        // The object is deactivated right away because Destroy only takes effect at the end of the
        // frame.
        Friend.transform.gameObject.SetActive(false);

        GameObject.Destroy(Friend.gameObject);
        Friend = null;

        bFriendMemberExits = false;

        UpdateTotalMembers();
    }

    public void SetTeamMembers(List<unitCharacter> inTeam)
    {
        // Works on a copy so the caller's list is left untouched, and drops entries whose DataID
        // is 0.
        List<unitCharacter> newTeam = new List<unitCharacter>(inTeam);
        // 去掉沒有資料的角色
        newTeam.RemoveAll(x => x.DataID == 0);

        int FriendId = 0;
        int FriendCosplayId = 0;
        string FriendName = string.Empty;
        bool FriendGet = false;

        // The friend's id, cosplay id, name and reward flag are saved so the friend can be rebuilt
        // after the team.
        if (bFriendMemberExits && Friend != null) {
            FriendId = Friend.Character.DataID;
            FriendCosplayId = Friend.Character.CosplayId;
            FriendName = Friend.FriendNameText.text;
            FriendGet = Friend.IsFriend == PetInBase.FriendFlag.Reward;
        }

        Members = gameObject.GetComponentsInChildren<PetInBase>(PetInBasePrefab, newTeam.Count);

        // newTeam is indexed by the same i, so Members must not hold more entries than newTeam.
        for (int i = 0; i < Members.Count; i++) {
            PetInBase newPet = Members[i];
            unitCharacter data = newTeam[i];

            newPet.Inital(DefaultPos, data, string.Empty, PetInBase.FriendFlag.NotFriend);
            newPet.name = "PetInBase_" + data.DataID;
            newPet.ButtonPet.name = "ButtonPet_"+data.DataID;
            newPet.UpdateSourceLoader();

            // Until the main tutorial is finished, every pet stops wandering, and the pet with
            // DataID 11001 is moved to a fixed spot.
            if (!FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Main)) {
                if (data.DataID == 11001) {
                    newPet.transform.localPosition = new Vector3(295f, -243f, 0f);
                }
                newPet.Wander.SetStopWander(true);
            }
        }
        // Clearing Friend and the flag first makes AddFriendMember skip RemoveFriendMember and
        // create a new friend. AddFriendMember refreshes TotalMembers itself, so only the else
        // branch calls UpdateTotalMembers directly.
        if (bFriendMemberExits && FriendId > 0) {
            Friend = null;
            bFriendMemberExits = false;
            AddFriendMember(FriendId, FriendName, FriendGet, FriendCosplayId);
        } else {
            UpdateTotalMembers();
        }
    }

    public void UpdateTotalMembers(){
        // Members must already be set, because the List constructor throws on null. The friend,
        // when present, is appended last.
        TotalMembers = new List<PetInBase>(Members);
        if (Friend != null) {
            TotalMembers.Add(Friend);
        }
    }

    public void SetStopWander(bool inOnOff)
    {
        foreach (PetInBase member in Members) {
            member.Wander.SetStopWander(inOnOff);
        }
    }

    void ReceiveCharacterChangeEvent(int inCharacterId)
    {
        if (Members == null) return;

        // Only team members are searched, not Friend; the first member with a matching DataID
        // reloads its sources.
        var model = Members.Find((x) => {
            return x.Character.DataID == inCharacterId;
        });

        if (model != null) {
            model.UpdateSourceLoader();
        }
    }

    void ReceivePetInteractiveEvent(string inEvent, object inData)
    {
        if (inEvent != "PetEventFlag") return;

        // inData must be a boxed int, otherwise the unboxing cast throws.
        ePetAction action = (ePetAction)(int) inData;

        switch(action){
        case ePetAction.ToyPlace:
        case ePetAction.GetToyAward:
        case ePetAction.GetToyCoin:
        case ePetAction.GetToyFeed:
            MemberPlayRandomAnimation(RandomAnim, RandomDoAnim);
            break;
        default:
            break;
        }
    }

    public void MemberPlayAnimation(E_Anim inAnim)
    {
        if (Members == null) return;    

        for (int i = 0; i < Members.Count; i++) {
            Members[i].Wander.PlaySpecifyAnimation(inAnim, 1f);
        }
    }

    public void MemberPlayRandomAnimation(List<E_Anim> inList, int inPossibility = 100)
    {
        if (Members == null || inList == null || inList.Count == 0) return;
        for (int i = 0; i < Members.Count; i++) {
            if(!BattleHelper.RandomRange100(inPossibility))                
                continue;
            
            // Each member passes the chance check independently. It then plays a uniformly picked
            // anim, with a second argument between 0.9 and 1.1. The integer Random.Range excludes
            // inList.Count, so the index stays in range.
            Members[i].Wander.PlaySpecifyAnimation(inList[UnityEngine.Random.Range(0, inList.Count)], UnityEngine.Random.Range(0.9f,1.1f));
        }
    }
}
