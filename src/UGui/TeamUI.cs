namespace UGui
{
    using System.Collections.Generic;
    using ZalviMex.NetworkData;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// The team ui.
    /// </summary>
    public class TeamUI : MonoBehaviour
    {
        #region Static Field

        /// <summary>
        /// Always builds this many slots, however many members the team has.
        /// </summary>
        private const int TeamSlotCount = 4;
        #endregion

        #region Field
        /// <summary>
        /// The slot prefab.
        /// </summary>
        public TeamSlotUI SlotPrefab;

        /// <summary>
        /// The slots.
        /// </summary>
        public GridLayoutGroup Slots;

        /// <summary>
        /// The focus slot.
        /// </summary>
        public TeamSlotUI FocusSlot;

        /// <summary>
        /// The leader ui.
        /// </summary>
        public LeaderSkillInfoUI LeaderUI;

        /// <summary>
        /// The name of the prefab.
        /// </summary>
        private string _prefabName = string.Empty;

        #endregion

        #region Function

        /// <summary>
        /// the slot uis.
        /// </summary>
        public List<TeamSlotUI> SlotUis { get; protected set; }

        /// <summary>
        /// Sets the focus.
        /// </summary>
        /// <param name="inSlot">inSlot.</param>
        public void SetFocus(TeamSlotUI inSlot)
        {
            this.FocusSlot = inSlot;
            foreach (TeamSlotUI slot in this.SlotUis)
            {
                // Every slot whose reference differs from inSlot loses focus. FocusSlot is stored
                // even when inSlot is not one of the slots.
                slot.Focus = slot == inSlot;
            }
        }

        /// <summary>
        /// Refresh the specified team and inCanvas.
        /// </summary>
        /// <param name="inTeam">In team.</param>
        /// <param name="inCanvas">In canvas.</param>
        public void Refresh(BattleTeamData inTeam, Canvas inCanvas)
        {
            this.RefreshTeam(inTeam, inCanvas);
        }

        /// <summary>
        /// Refreshs the slots.
        /// </summary>
        public void RefreshSlots()
        {
            foreach (TeamSlotUI slot in this.SlotUis)
            {
                slot.Refresh();
            }
        }

        /// <summary>
        /// Sets the leader.
        /// </summary>
        /// <param name="inLeader">In leader.</param>
        public void SetLeader(int inLeader)
        {
            for (int i = 0; i < this.SlotUis.Count; i++)
            {
                // An index outside the slots clears every leader mark and leaves LeaderUI
                // unchanged.
                this.SlotUis[i].Leader = i == inLeader;
                if (i == inLeader)
                {
                    this.LeaderUI.Refresh(this.SlotUis[i].Data);
                }
            }
        }

        /// <summary>
        /// Finds the slot.
        /// </summary>
        /// <returns>The slot.</returns>
        /// <param name="inCharacter">In character.</param>
        public TeamSlotUI FindSlot(unitCharacter inCharacter)
        {
            if (this.SlotUis == null || this.SlotUis.Count == 0 || inCharacter == null)
            {
                return null;
            }

            return this.SlotUis.Find(x =>
            {
                // Matches by DataID, not by reference, and skips empty slots.
                return x.Data != null && x.Data.DataID == inCharacter.DataID;
            });
        }

        /// <summary>
        /// Finds the slot.
        /// </summary>
        /// <returns>The slot.</returns>
        /// <param name="inSlotIndex">In slot index.</param>
        public TeamSlotUI FindSlot(int inSlotIndex)
        {
            // Needs Refresh to have built SlotUis. Returns null when no slot has that index.
            return this.SlotUis.Find(x =>
            {
                return x.Index == inSlotIndex;
            });
        }

        /// <summary>
        /// Refreshs the team.
        /// </summary>
        /// <param name="inTeam">In team.</param>
        /// <param name="inCanvas">In canvas.</param>
        protected void RefreshTeam(BattleTeamData inTeam, Canvas inCanvas)
        {
            // The prefab name is cached once. For example, "TeamSlot" gives slots named
            // "TeamSlot_0" to "TeamSlot_3".
            if (string.IsNullOrEmpty(this._prefabName))
            {
                this._prefabName = this.SlotPrefab.name;
            }

            this.SlotUis = this.Slots.gameObject.GetComponentsInChildren<TeamSlotUI>(this.SlotPrefab, TeamSlotCount);
            for (int i = 0; i < this.SlotUis.Count; ++i)
            {
                TeamSlotUI slotUI = this.SlotUis[i];
                slotUI.name = this._prefabName + "_" + i;

                slotUI.Index = i;
                // Slots past the end of members are empty. So are member ids of 0 or less.
                if (i < inTeam.members.Count)
                {
                    int id = inTeam.members[i];
                    if (id <= 0)
                    {
                        slotUI.Refresh(null);
                    }
                    else
                    {
                        unitCharacter character = ManagerSave.Player.FindCharacter(id);
                        slotUI.Refresh(character);
                    }
                }
                else
                {
                    slotUI.Refresh(null);
                }

                slotUI.Focus = false;
                // 领袖相关
                slotUI.Leader = i == inTeam.Leader;

                slotUI.ReSort(inCanvas);
            }

            this.LeaderUI.Refresh(ManagerSave.Player.FindCharacter(inTeam.LeaderId));

            // After a refresh the first slot always has focus and the loop above has cleared the
            // others. This needs at least one slot.
            this.FocusSlot = this.SlotUis[0];
            this.FocusSlot.Focus = true;
        }
        #endregion
    }
}
