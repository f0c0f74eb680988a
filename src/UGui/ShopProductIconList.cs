/*
 * Builds the set of product tiles for a shop type. Refresh picks the source: crystal products come
 * from IapManager after its asynchronous initialization, all other types from the game's shop
 * data. RefreshProducts filters out products that are disabled, outside their time window or
 * without goods, asks the container for one tile per remaining product plus a trailing MOL tile
 * when MOL applies, and refreshes and renames each tile by index.
 */
using Iap;
using ZalviMex.NetworkData;
using Util;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class ShopProductIconList : MonoBehaviour
    {
        public ShopProductIcon IconPrefab;
        public GameObject Container;
        public Image ImageIapLoading;
        public Text TextIapNotReady;
		
		/// <summary>
		/// Cached on the first Refresh from the prefab's name and reused as the base for tile
		/// names.
		/// </summary>
		private string _prefabName = string.Empty;

        public List<ShopProductIcon> Icons { get; protected set; }
        public List<ShopProduct> Datas { get; protected set; }
        public EShopType Page { get; protected set; }

        public void Refresh(EShopType inShopType)
        {
			if (string.IsNullOrEmpty(_prefabName))
				_prefabName = IconPrefab.name;
			
            Page = inShopType;
            UIHelper.SetActive(ImageIapLoading, false);
            UIHelper.SetActive(TextIapNotReady, false);
            if (inShopType == EShopType.Crystal)
                RefreshCrystalPage();
            else
                RefreshProducts(ManagerData.GameData.GetShop(inShopType));
        }

        public void RefreshProducts(List<ShopProduct> inDatas)
        {
            // With no products, zero tiles are requested and Datas is cleared.
            if (inDatas == null || inDatas.Count == 0)
            {
                Datas = null;
                Icons = Container.GetComponentsInChildren(IconPrefab, 0);
                return;
            }

            bool useMol = (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
                                && IapSetting.Instance.AndoridIapType == EAndroidIapType.Mol && Page == EShopType.Crystal;
            Datas = new List<ShopProduct>(inDatas);
            // Crystal products are kept even without goods. For example, five products with one
            // disabled and one expired leave three tiles, or four with the MOL tile.
            Datas.RemoveAll(x => !x.Enable || x.StartTime > DateTimeHelper.DateTimeNow || x.EndTime < DateTimeHelper.DateTimeNow
                || (x.Goods.Count <= 0 && !(x.ShopType == EShopType.Crystal)));
            Icons = Container.GetComponentsInChildren(IconPrefab, Datas.Count + (useMol ? 1 : 0));
            
            for (int index = 0; index < Datas.Count; index++)
            {
                ShopProductIcon icon = Icons[index];
                ShopProduct data = Datas[index];
                icon.Refresh(data);
                icon.name = _prefabName + "_" + index;
            }
            
            // The MOL tile is always the last one, after all product tiles.
            if (useMol && Icons.Count > 0)
            {
                ShopProductIcon icon = Icons[Icons.Count - 1];
                icon.RefreshMolIcon();
                icon.name = "MOLPoints";
            }
        }

        public void RefreshCrystalPage()
        {
            UIHelper.SetActive(ImageIapLoading, true);
            FrameworkManager.GetFramework<IapManager>().Intialize(inResult =>
            {
                // Ignores a late result if the crystal page is no longer shown; a failure shows
                // the not-ready text and builds no tiles.
                if (Page != EShopType.Crystal)
                    return;
                UIHelper.SetActive(TextIapNotReady, !inResult);
                if (inResult)
                    RefreshProducts(FrameworkManager.GetFramework<IapManager>().IapProducts);
                else
                    RefreshProducts(new List<ShopProduct>());
                    
                UIHelper.SetActive(ImageIapLoading, false);
            });
        }
    }
}
