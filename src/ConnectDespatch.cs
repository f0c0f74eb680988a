/*
 * Wraps the dispatch endpoints: fetching current dispatches, assigning pets to one, and reporting
 * one. Each logs the raw reply and passes it to the caller.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConnectDespatch : MonoBehaviour {
    private static baseConnect serverConnect;

    public void Init()
    {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    public void GetDespatch(System.Action<JSONObject> inCallback)
    {
        serverConnect.JsonConnect( E_ConnectKind.Despatch, E_ConnectChoose.Despatch_Get, E_ConnectType.Post, new JSONObject(), ( JSONObject _value ) => {
			ManagerInfo.BuhoLog( "Despatch_Get", _value );

			string message = LocalizeManager.Instance.GetMessage( "EventObj_Error" );
			// The callback only runs when the server check passes and the reply has a list;
			// otherwise the caller is never called back.
			if ( ManagerInfo.ServerCallbackCheck( message, _value, null ) && _value.HasField( "list" ) ) {
                JSONObject valueJson = _value["list"];
                
                // 派遣委託儲存
                ManagerSave.Player.SetDespatchInfo( valueJson );

                // The caller gets the whole reply, not just the list.
                inCallback( _value );
            }
		}, true );
    }

    public void SettingDespatch(int inId, List<int> inPets, System.Action<JSONObject> inCallback )
    {
        JSONObject json = new JSONObject();
        // Pet ids go into a JSON array in list order, so an empty list sends an empty array.
        JSONObject pets = new JSONObject();
        foreach(int pet in inPets)
        {
            pets.Add(pet);
        }
        json.AddField("id", inId);
        json.AddField("pets", pets);

        serverConnect.JsonConnect( E_ConnectKind.Despatch, E_ConnectChoose.Despatch_Setting, E_ConnectType.Post, json, ( JSONObject _value ) => {
			ManagerInfo.BuhoLog( "Despatch_Setting", _value );
            
            // Unlike GetDespatch, this passes the reply on without any check, and inCallback must
            // not be null.
            inCallback( _value );
		}, true );
    }

    public void ReportDespatch( int inId, System.Action<JSONObject> inCallback )
    {
        JSONObject json = new JSONObject();
        json.AddField("id", inId);

        serverConnect.JsonConnect( E_ConnectKind.Despatch, E_ConnectChoose.Despatch_Report, E_ConnectType.Post, json, ( JSONObject _value ) => {
			ManagerInfo.BuhoLog( "ReportDespatch", _value );
            
            inCallback( _value );
		}, true );
    }
}
