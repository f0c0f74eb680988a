/*
 * Shows a battle's rewards as icons. Refresh drops gifts whose Chances or GiftCount is not
 * positive or whose kind is None, and wraps each remaining gift in OwnerKindData. It hides the
 * whole grid when none remain. Otherwise it asks GameObjectExtensions for one icon per remaining
 * gift and fills at most MaxGiftCount of them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace UGui
{
    public class BattleGiftGrid : MonoBehaviour
    {
        public GameObject GiftGridObject;
        public GeneralIcon IconPrefab;
        public Sprite HiddenGiftSprite;
		public bool HideImage;
        private bool bIgnore;
        private int mIgnoreIdx;
        public int MaxGiftCount = 3;

        public void Refresh(List<baseGift> inGift,bool bHideImage=false)
        {
			HideImage = bHideImage;

            int c = 0;

            List<OwnerKindData> ownerDatas = new List<OwnerKindData>();

            if (inGift != null)
            {
                // The lowest Chances come first, so gifts with chances 50, 10 and 30 are shown in
                // the order 10, 30, 50.
                inGift = inGift.OrderBy(x => x.Chances).ToList();

                for (int i = 0; i < inGift.Count; i++)
                {
                    baseGift gift = inGift[i];

                    if (gift.Chances <= 0 || gift.GiftKind == E_OwnerKind.None || gift.GiftCount <= 0)
                    {
                        continue;
                    }

                    c++;
                    OwnerKindData ownerData = new OwnerKindData(gift);
                    ownerDatas.Add(ownerData);

                }
            }

            UIHelper.SetActive(this.gameObject, c != 0);

            List<GeneralIcon> icons = GameObjectExtensions.GetComponentsInChildren(this.GiftGridObject, this.IconPrefab, c);
            for (int i = 0; i < icons.Count; i++)
            {
                // Icons past the cap are deactivated instead of filled. With five valid gifts and
                // MaxGiftCount 3, icons 3 and 4 are hidden.
                if (i >= MaxGiftCount)
                {
                    icons[i].gameObject.SetActive(false);
                    continue;
                }

                OwnerKindData cellData = ownerDatas[i];

                icons[i].Refresh(cellData);
            }

        }
    }
}
