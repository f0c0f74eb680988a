/*
 * Stores one localized text as a key plus ten language slots, Msg0 to Msg9, indexed by language
 * number. Init(JSONObject) and ToJson read and write the same "ItsKey" and "ItsMsg_0" to
 * "ItsMsg_9" fields, so a message can go out to JSON and back. GetMessage picks the slot for a
 * language and falls back to Msg0, while the editor accessors return the slots unchanged.
 */
using System;
using System.Text;

[Serializable]
public struct baseLocalMessage
{
	public const int LangCount = 10;

	/// <summary>
	/// Every instance shares this builder. GetMessage clears it at the start of each call and
	/// returns a new string built from it.
	/// </summary>
	public static StringBuilder StrBuilder = new StringBuilder ();
	public string ItsKey;
	public string Msg0;
	public string Msg1;
	public string Msg2;
	public string Msg3;
	public string Msg4;
	public string Msg5;
	public string Msg6;
	public string Msg7;
	public string Msg8;
	public string Msg9;

	public void Init()
	{
		ItsKey = string.Empty;
		for (int i = 0; i < LangCount; ++i)
		{
			SetMessage(i, string.Empty);
		}
	}

	public void Init(JSONObject _json)
	{
		// A null object only logs an error and leaves the key and all slots as they were.
		if (_json == null)
		{
			UnityEngine.Debug.LogError("baseLocalMessage Init failed.Json is null.");
			return;
		}

		Init();

		ItsKey = _json["ItsKey"].str;
		for (int i = 0; i < LangCount; ++i)
		{
			string inMessage = _json.GetStrValue("ItsMsg_" + i);
			// Turns each two-character backslash-n sequence stored in the JSON into a real line
			// break.
			inMessage = inMessage.Replace("\\n", "\n");
			
			SetMessage(i, inMessage);
		}
	}

	public void SetMessage(int inLangId, string inMessage)
	{
		switch (inLangId)
		{
			case 0: Msg0 = inMessage; break;
			case 1: Msg1 = inMessage; break;
			case 2: Msg2 = inMessage; break;
			case 3: Msg3 = inMessage; break;
			case 4: Msg4 = inMessage; break;
			case 5: Msg5 = inMessage; break;
			case 6: Msg6 = inMessage; break;
			case 7: Msg7 = inMessage; break;
			case 8: Msg8 = inMessage; break;
			case 9: Msg9 = inMessage; break;
		}
	}

	public string GetEditorMessage()
	{
		return string.IsNullOrEmpty(Msg0) ? string.Empty : Msg0;
	}

	public string GetEditorMessage(int inLangId)
	{
		switch (inLangId)
		{
			case 0: return Msg0;
			case 1: return Msg1;
			case 2: return Msg2;
			case 3: return Msg3;
			case 4: return Msg4;
			case 5: return Msg5;
			case 6: return Msg6;
			case 7: return Msg7;
			case 8: return Msg8;
			case 9: return Msg9;
		}

		return string.Empty;
	}

	public string GetMessage(int inLangId)
	{
		string _msg = string.Empty;

		switch (inLangId)
		{
			case 0: _msg = Msg0; break;
			// Languages 1 to 9 fall back to Msg0 when their slot is null or empty. Language 0 has
			// no fallback, and any id outside 0 to 9 gives an empty string.
			case 1: _msg = string.IsNullOrEmpty(Msg1) ? Msg0 : Msg1; break;
			case 2: _msg = string.IsNullOrEmpty(Msg2) ? Msg0 : Msg2; break;
			case 3: _msg = string.IsNullOrEmpty(Msg3) ? Msg0 : Msg3; break;
			case 4: _msg = string.IsNullOrEmpty(Msg4) ? Msg0 : Msg4; break;
			case 5: _msg = string.IsNullOrEmpty(Msg5) ? Msg0 : Msg5; break;
			case 6: _msg = string.IsNullOrEmpty(Msg6) ? Msg0 : Msg6; break;
			case 7: _msg = string.IsNullOrEmpty(Msg7) ? Msg0 : Msg7; break;
			case 8: _msg = string.IsNullOrEmpty(Msg8) ? Msg0 : Msg8; break;
			case 9: _msg = string.IsNullOrEmpty(Msg9) ? Msg0 : Msg9; break;
			default: _msg = string.Empty; break;
		}

		Obrivel.StringHelper.Clear(StrBuilder);
		StrBuilder.Append(_msg);
		StrBuilder.Replace("\\n", "\n");

		return StrBuilder.ToString();
	}

	public string GetMessage()
	{
		// The integer value of the current language enum selects the slot, so enum value 2 reads
		// Msg2.
		return GetMessage((int)LocalizeManager.Instance.CurrentLanguage);
	}

	public void SetEditorMessage(string inMessage)
	{
		Msg0 = inMessage;
	}

	public JSONObject ToJson()
	{
		JSONObject _json = new JSONObject();

		_json.AddField("ItsKey", string.IsNullOrEmpty(ItsKey) ? string.Empty : ItsKey);
		for (int i = 0; i < LangCount; ++i)
		{
			_json.AddField("ItsMsg_" + i, GetEditorMessage(i));
		}

		return _json;
	}

	public bool IsNullOrEmpty
	{
		get 
		{ 
			// ItsKey is not checked here. The message counts as empty only when all ten slots are
			// null or empty.
			if (string.IsNullOrEmpty(Msg0) && 
				string.IsNullOrEmpty(Msg1) &&
				string.IsNullOrEmpty(Msg2) &&
				string.IsNullOrEmpty(Msg3) &&
				string.IsNullOrEmpty(Msg4) &&
				string.IsNullOrEmpty(Msg5) &&
				string.IsNullOrEmpty(Msg6) &&
				string.IsNullOrEmpty(Msg7) &&
				string.IsNullOrEmpty(Msg8) &&
				string.IsNullOrEmpty(Msg9))
			{
				return true;
			}

			return false;
		}
	}
}
