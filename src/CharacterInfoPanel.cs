/*
 * Hosts four character-screen pages and switches between them by page index. It keeps a working
 * copy of the player's team for the team page to edit. Refresh clones either the PvP teams or the
 * normal teams depending on the mode, clears new-character markers, and disables page buttons for
 * locked systems. On close, the working team is sent to the server (PvP always, normal only when
 * dirty), and the reply callbacks refresh other open panels; ClosePanel is called without waiting
 * for them. AddSortOrder sets the canvas order and places upgrade particles and the cosplay page
 * relative to it.
 */
using ZalviMex;
using ZalviMex.NetworkData;
using UGui;
using UnityEngine;
using UnityEngine.EventSystems;
using Util;

public class CharacterInfoPanel : BaseZalviMexPanel
{
    public const int PetTeamId = 3;
    public const string Name = "UGuiPrefabs/CharacterInfoPanel";
    public CharacterPage CharacterPage;
    public BattleTeamPage BattleTeamPage;
    public CharacterCosplayPage CosplayPage;
    public CharacterFragmentPage FragmentPage;
    public ZalviMex.eEditorTeamMode EditoTeamMode;
    public ECharacterInfoPage Currentpage { get; protected set; }
    public TeamsData TempTeam { get; protected set; }

    public void Refresh(ZalviMex.eEditorTeamMode inMode = ZalviMex.eEditorTeamMode.Normal)
    {
        EditoTeamMode = inMode;
        switch (inMode)
        {
            case eEditorTeamMode.PvP:
                // Edits are made on a clone and reach the server only when the panel closes.
                TempTeam = ManagerSave.Player.PvpTeams.Clone();
                break;
            // Placing default before Normal makes any unlisted mode behave as Normal.
            default:
            case eEditorTeamMode.Normal:
                TempTeam = ManagerSave.Player.PlayerTeams.Clone();
                // Until the edit-team tutorial is finished, the copy is forced onto team 0 and
                // reset, so the tutorial always edits the first team in its reset form.
                if (FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EditTeam) == false)
                {
                    TempTeam.team_index = 0;
                    TempTeam.CurrentTeam.ResetForTutorial();
                }
                break;
        }

        if (ManagerSave.Player.NewCharacters.Count > 0)
        {
            ManagerSave.Player.ClearNewCharacter();
            var inspectPanel = CanvasControl.Instance.FindPanel<InspectPanel>();
            if (inspectPanel != null)
            {
                inspectPanel.RefreshNewCharacter();
            }
        }
        if (SystemSwitchHelper.IsLock(eSystemSwitchType.FragmentSystem))
        {
            // Page button indices are fixed here: 3 is the fragment page and 2 the cosplay page.
            // Reordering the buttons would disable the wrong pages.
            MainBoardUi.PageButtons[3].Toggle(false);
            MainBoardUi.PageButtons[3].ButtonPage.interactable = false;
        }
        if (SystemSwitchHelper.IsLock(eSystemSwitchType.Cosplay))
        {
            MainBoardUi.PageButtons[2].Toggle(false);
            MainBoardUi.PageButtons[2].ButtonPage.interactable = false;
        }
    }

    /// <summary>
    /// Left empty; particle sorting for this panel is done explicitly in AddSortOrder.
    /// </summary>
    protected override void ParticleRendererResort()
    {
    }

    public override int AddSortOrder(int inLastOrder)
    {
        // Worked example with inLastOrder 10: the canvas gets 11, the counter moves to 12, and the
        // cosplay page gets 13. The method returns 13, or 12 when there is no cosplay page.
        PanelCanvas.sortingOrder = inLastOrder += 1;
        inLastOrder += 1;
        foreach (var upgradeUI in FragmentPage.InfoUi.Upgrades)
        {
            if (upgradeUI == null || upgradeUI.UpgradeVfx == null)
            {
                continue;
            }
            // Each upgrade particle system is resorted against this panel's canvas with an offset
            // of 1; entries missing a particle system are skipped.
            CanvasControl.ParticleRendererResort(upgradeUI.UpgradeVfx.gameObject, PanelCanvas, 1);
        }
        if (CosplayPage != null)
        {
            CosplayPage.AddSortingLayer(inLastOrder += 1);
        }
        return inLastOrder;
    }
    
    protected override void OnPageShow(int inPageIndex)
    {
        // The index must match ECharacterInfoPage values. Only the matching page stays active and
        // is refreshed, and any other value hides all four pages.
        var shownPage = (ECharacterInfoPage) inPageIndex;
        UIHelper.SetActive(CharacterPage, shownPage == ECharacterInfoPage.Character);
        UIHelper.SetActive(BattleTeamPage, shownPage == ECharacterInfoPage.TeamUp);
        UIHelper.SetActive(CosplayPage, shownPage == ECharacterInfoPage.Cosplay);
        UIHelper.SetActive(FragmentPage, shownPage == ECharacterInfoPage.Fragment);

        switch (shownPage)
        {
            case ECharacterInfoPage.TeamUp:
                BattleTeamPage.Refresh(TempTeam, EditoTeamMode, PanelCanvas);
                break;
            case ECharacterInfoPage.Character:
                CharacterPage.Refresh(PanelCanvas);
                break;
            case ECharacterInfoPage.Fragment:
                FragmentPage.Refresh();
                break;
            case ECharacterInfoPage.Cosplay:
                CosplayPage.Refresh();
                break;
        }
        Currentpage = shownPage;
    }

    protected override void OnPanelClose()
    {
        switch (EditoTeamMode)
        {
            case eEditorTeamMode.PvP:
                // PvP teams are saved unconditionally, and the final argument is passed as true.
                ManagerConnect.PvpConnect.RequestSavePvpTeam(TempTeam, (inResult, inResponse) =>
                {
                    var pvpPreparePanel = CanvasControl.Instance.FindPanel<PvpPreparePanel>();
                    if (pvpPreparePanel != null)
                    {
                        pvpPreparePanel.RefreshTeamUI();
                    }
                }, true);
                break;
            default:
            case eEditorTeamMode.Normal:
                //判斷是否有異動編隊，有才需要儲存
                if (TempTeam.IsDirty)
                {
                    ManagerConnect.Revision.RequestSaveTeamup(TempTeam, (result, response) =>
                    {
                        var inspect = CanvasControl.Instance.FindPanel<InspectPanel>();
                        if (inspect != null)
                        {
                            inspect.Refresh(true);
                        }
                        //刷新主頁上的編隊角色
                        if (MainGameBasePanel.Instance != null)
                        {
                            MainGameBasePanel.Instance.SetTeamMembers(ManagerSave.Player.PlayerTeams.CurrentTeam.members);
                        }
                        // After a save, the mission page is refreshed only once the server
                        // replies.
                        ResetMissionPage();
                    });
                }
                else
                {
                    ResetMissionPage();
                }
                break;
        }
        // The panel closes immediately, before either save reply arrives.
        ClosePanel();
    }

    private void ResetMissionPage()
    {
        // FindObjectOfType searches only active objects, so a hidden mission page is not
        // refreshed.
        PrepareMissionPage missionPage = Object.FindObjectOfType<PrepareMissionPage>();
        if (missionPage != null)
        {
            missionPage.Refresh();
        }
    }

    protected override void OnButtonTutorialClicked()
    {
        Debug.Log("CharacterInfoPanel.Clicked");
    }

    public void SetTeamFocus(int inIdx)
    {
        if (BattleTeamPage != null)
        {
            BattleTeamPage.SetFocusSlot(inIdx);
        }
    }

    public void OnRenewCharacterFragment()
    {
        // The fragment page button's hint follows whether any character fragment is currently
        // usable.
        MainBoardUi.PageButtons[3].SetPageButtonHintActive(ManagerSave.Player.CharacterFragmentUseable);
    }

    public void SetCosplayFocus(int inId)
    {
        if (CosplayPage == null)
        {
            return;
        }
        CosplayPage.SetFocusCharacter(inId);
    }
}
