/*
 * Builds the pet team slot row. Refresh sizes the slots to the player's team space count, fills
 * them from the pet id list, and keeps or sets a focused slot. PetTeamPage reads FocusSlot and
 * uses SetFocus and FindSlot; slot lookup matches characters by DataID.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;

namespace UGui
{
    public class PetTeamUI : MonoBehaviour
    {
        public PetTeamSlotUI SlotUiPrefab;
        public GridLayoutGroup SlotRoot;
        public Transform ObjectBuySlot;

        public List<PetTeamSlotUI> Slots { get; protected set; }
        public PetTeamSlotUI FocusSlot { get; protected set; }

        /// <summary>
        /// Slots must already be filled by Refresh. After this call exactly one slot has Focus when
        /// inSlot is in the list, and none when inSlot is null.
        /// </summary>
        public void SetFocus(PetTeamSlotUI inSlot)
        {
            FocusSlot = inSlot;
            foreach (var _slot in Slots)
                _slot.Focus = _slot == inSlot;
        }

        public ZalviMex.NetworkData.PetTeamData PetTeam { get; protected set; }
        public int TeamSlots { get; protected set; }

        public void Refresh(ZalviMex.NetworkData.PetTeamData inPetTeam)
        {
            PetTeam = inPetTeam;
            // The slot count comes from the saved player data, not from the length of the pet
            // list.
            TeamSlots = ManagerSave.Player.InteractiveData.TeamSpaceCount;
            Slots = SlotRoot.gameObject.GetComponentsInChildren(SlotUiPrefab, TeamSlots);
            for (int i = 0; i < TeamSlots; i++)
            {
                var _character = Slots[i];
                
                // Slots beyond the pet list are emptied: with 5 slots and 3 pets, slots 0 to 2 are
                // filled and slots 3 and 4 are emptied. Pets beyond the slot count are not shown.
                if(i < PetTeam.pets.Count)
                {
                    // If FindCharacter returns null for an id, the slot is shown empty.
                    _character.Refresh(ManagerSave.Player.FindCharacter(PetTeam.pets[i]));
                }
                else
                {
                    _character.Refresh(null);
                }
                
                _character.Focus = false;
                _character.Index = i;
            }

            // Keeps the buy-slot object after the slots in the grid order.
            if (ObjectBuySlot != null)
                ObjectBuySlot.SetAsLastSibling();

            // Turning the root off and on re-runs OnEnable on the grid and its children after the
            // slot changes.
            SlotRoot.gameObject.SetActive(false);
            SlotRoot.gameObject.SetActive(true);

            // An existing focus is kept across refreshes, while the first refresh focuses slot 0.
            // The loop cleared Focus on every slot, so only this slot is shown focused.
            if (FocusSlot == null)
                FocusSlot = Slots[0];
            FocusSlot.Focus = true;
        }

        public PetTeamSlotUI FindSlot(unitCharacter inCharacter)
        {
            if (Slots == null || Slots.Count == 0 || inCharacter == null)
                return null;
            // Matches by DataID, and the first matching slot wins.
            return Slots.Find(x => x.Data != null && x.Data.DataID == inCharacter.DataID);
        }
        public PetTeamSlotUI GetFirstActiveSlot()
        {
            if (Slots == null || Slots.Count == 0)
                return null;

            foreach (var _slot in Slots)
            {
                if (_slot.Data != null)
                    return _slot;
            }
            return null;
        }
        public PetTeamSlotUI GetLastFocusSlot(unitCharacter inCharacter)
        {
            // Falls back to the first occupied slot when the character is in none; returns null
            // when every slot is empty.
            PetTeamSlotUI _slot = FindSlot(inCharacter) ?? GetFirstActiveSlot();
            return _slot;
        }
    }
}
