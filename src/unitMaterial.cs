/// <summary>
/// 使用者素材資料Unit
/// </summary>
public class unitMaterial
{
	/// <summary>
	/// Only SetData fills this.
	/// </summary>
	public string UUID;
	public int Count = 0;										// 持有數量
	/// <summary>
	/// Stays at its default until SetData or Material_SetInfo looks it up by material ID in
	/// ManagerData.GameData.
	/// </summary>
	public baseMaterial Info = default(baseMaterial);			// 素材資料

	public unitMaterial ()
	{}

	public void Material_SetInfo (int _dataID)
	{
		Info = ManagerData.GameData.GetMaterial (_dataID);
	}

	public void SetData (ZalviMex.NetworkData.MaterialData inData)
	{
		this.Info = ManagerData.GameData.GetMaterial (inData.material_id);
		this.UUID = inData.material_uuid;
		// CountDiff gets the change from the previous count before Count is overwritten. For
		// example, 2 held and 7 received gives 5.
		inData.CountDiff = inData.material_count - this.Count;
		this.Count = inData.material_count;
	}

	public int DataID
	{
		get{ return Info.ID; }
	}

	public string Name
	{
		get{ return Info.Name; }
	}

	public string Description
	{
		get{ return Info.Description; }
	}

	public string Picture
	{
		get{ return Info.PictureID; }
	}

	public string Icon
	{
		get{ return Info.IconID; }
	}

	public E_MaterialType Type
	{
		get{ return Info.Type; }
	}

	public E_Property Property
	{
		get{ return Info.Property; }
	}

	public int Star
	{
		get{ return Info.Star; }
	}

	public int SortMaterialType
	{
		// Exposes the type enum as its integer value for sorting.
		get { return (int)this.Type; }
	}
}
