/*
 * Lays out one ShopGoodIcon per good of a product, reusing icons under Container and naming them
 * after the prefab plus their index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class ShopGoodIconList : MonoBehaviour
    {
        public ShopGoodIcon IconPrefab;
        public GameObject Container;

        private string _prefabName = string.Empty;

        public List<ShopGoodIcon> Icons { get; protected set; }
        public ShopProduct Data { get; protected set; }

        public void Refresh(ShopProduct inProduct)
        {
            // Read once, so names stay base plus index, for example Good_2 for a prefab named
            // Good.
            if(string.IsNullOrEmpty(_prefabName) == true)
            {
                _prefabName = IconPrefab.name;
            }

            Data = inProduct;

            // Indexed up to Goods.Count below, so this must yield at least that many icons.
            Icons = Container.GetComponentsInChildren(IconPrefab, Data.Goods.Count);

            for (int i = 0; i < Data.Goods.Count; i++)
            {
                var icon = Icons[i];
                var good = Data.Goods[i];

                icon.Refresh(good);
                icon.name = _prefabName + "_" + i;
            }
        }
    }
}
