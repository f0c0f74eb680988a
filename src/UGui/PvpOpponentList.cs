/*
 * Builds one PvpOpponentUnit per opponent under OpponentContainer and fills each from the matching
 * list entry. It then reorders the container's children so opponents run by ascending rank with
 * won ones moved to the end. Finally it toggles the container and refreshes the optional scroll
 * effect.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UGui {

    public class PvpOpponentList : MonoBehaviour {

        public GameObject OpponentContainer;
        public PvpOpponentUnit OpponentUnit;
        public ScrollRectRefreshEffect ScrollEffect;

        private List<PvpOpponentUnit> OpponentList;

        public void Refresh(List<ZalviMex.PvpOpponent> inOppList)
        {
            // The returned units are filled by index from inOppList, so unit i shows opponent i.
            OpponentList = OpponentContainer.GetComponentsInChildren<PvpOpponentUnit>(OpponentUnit, inOppList.Count);

            for (int i = 0; i < OpponentList.Count; ++i)
            {
                OpponentList[i].Refresh(inOppList[i]);
            }
            // With no units the sort, the container toggle and the scroll effect are all skipped.
            if (OpponentList.Count == 0) return;
            OpponentList = OpponentList.OrderBy(x => x.Rank).ToList();
            for (int i = 0; i < OpponentList.Count; ++i)
            {
                OpponentList[i].transform.SetSiblingIndex(i);
            }
            // This pass runs in rank order, so won opponents keep their rank order at the end:
            // ranks 2 (won), 5, 9 (won) become 5, 2, 9.
            for (int i=0; i < OpponentList.Count; ++i)
            {
                if (OpponentList[i].IsWon) OpponentList[i].transform.SetAsLastSibling();
            }
            // Switching the container off and on again refreshes it with the new sibling order.
            UIHelper.SetActive(OpponentContainer, false);
            UIHelper.SetActive(OpponentContainer, true);
            if (ScrollEffect != null) ScrollEffect.Refresh();
        }
    }
}
