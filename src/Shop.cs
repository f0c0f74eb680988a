/*
 * Shop master data is kept as serializable value types. baseShop fills its ID, name and enabled
 * flag from a JSONObject. It adds one baseGoods to its list for each element of the "Goods" array,
 * passing that element to baseGoods.Init.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct baseGoods
{
	public int ID;
	public E_ShopGoods GoodKind;
	public int GoodsValue;
	public string AndroidKey;
	public string IphoneKey;
	public int Price;
	public int OnSale;
	public bool Enable;

	public void Init()
	{
		ID = 0;
		GoodKind = E_ShopGoods.None;
		GoodsValue = 0;
		AndroidKey = "";
		IphoneKey = "";
		Price = 0;
		OnSale = 0;
		Enable = false;
	}
	
	public void Init(JSONObject _json)
	{
		Init();
	}
}

[Serializable]
public struct baseShop
{
	public int ID;
	public string Name;
	public List<baseGoods> Goods;
	public bool Enable;
	
	public void Init()
	{
		ID = 0;
		Name = "";
		Goods = new List<baseGoods>();
		Enable = false;
	}
	
	public void Init(JSONObject _json)
	{
		// Init runs first because it gives Goods a new empty list: the Add calls below never reach
		// a null list, and a reused struct drops its old goods.
		Init();
		
		ID = _json["ID"].IntNum;
		Name = _json["Name"].str;
		
		baseGoods tmpGoods;
		for(int i = 0; i < _json["Goods"].Count; i++)
		{
			tmpGoods = new baseGoods();
			tmpGoods.Init(_json["Goods"][i]);
			Goods.Add(tmpGoods);
		}
		Enable = _json["Enable"].b;
	}
}

public class unitShop
{
	///////////////////////////////////////
	// constructor
	///////////////////////////////////////
	public unitShop(){}
}
