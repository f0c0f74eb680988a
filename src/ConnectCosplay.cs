/*
 * Sends a skin change to the server and records the character's spine and skin names in
 * PlayerPrefs under the welcome character key. RequestChangeSkin issues the request and then calls
 * SaveCosplayPrefs at once rather than from the callback, so the stored names change whatever the
 * reply turns out to be.
 */
using Obrivel;
using ZalviMex;
using ZalviMex.NetworkData;
using UnityEngine;
using System;
using Util;

public class ConnectCosplay : MonoBehaviour
{

    /// <summary>
    /// Shared by all instances and set by Init, which must run before RequestChangeSkin.
    /// </summary>
    private static baseConnect serverConnect;

    public void Init()
    {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    public void RequestChangeSkin(RequestMakeUpData inData, Action<bool> inCallback, bool bShowConnectPanel = true)
    {
        SimpleJson.JsonObject json = JsonSerializer.s_JsonSerializer.SerializeToJson(inData);

        serverConnect.JsonConnectNew("character/makeUP", E_ConnectType.Post, json, 
            (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            // Only the network error is checked; the reply body is never read.
            if (inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false);
                return;
            }

            // The callback runs before the analytics event is logged.
            if (inCallback != null)
                inCallback(true);

            Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Cosplay.ToString(), eCosplayAction.UseSkin.ToString(), inData.cosplay_id.ToString(), 0);

        }, bShowConnectPanel);

        SaveCosplayPrefs(inData);
    }

    /// <summary>
    /// Resolves the new skin's art module through a temporary character built from the id and
    /// cosplay id. It then updates or appends that character's entry in a JSON array kept in
    /// PlayerPrefs.
    /// </summary>
    void SaveCosplayPrefs(RequestMakeUpData inData)
    {
        unitCharacter tempCharacter = new unitCharacter();
        tempCharacter.SetData(inData.character_id);
        tempCharacter.CosplayId = inData.cosplay_id;
        ArtSources source = unitCharacterHelper.CosplayArtSource(tempCharacter);

        string spineName = source.Module.SpineName;
        string skinName = source.Module.SkinName;

        string resultString = string.Empty;

        if (PlayerPrefs.HasKey(UGui.WelcomeCharacter.WelcomeCharacterKey))
            resultString = PlayerPrefs.GetString(UGui.WelcomeCharacter.WelcomeCharacterKey);
        JSONObject jsonData = new JSONObject(resultString);

        for (int i = 0; i < jsonData.Count; i++)
        {
            // The first entry with a matching id is updated in place and saved at once; any later
            // duplicates are left as they are.
            if (jsonData[i].GetIntValue("id") == inData.character_id)
            {
                jsonData[i].SetField("spineName", JSONObject.CreateStringObject(spineName));
                jsonData[i].SetField("skinName", JSONObject.CreateStringObject(skinName));
                PlayerPrefs.SetString(UGui.WelcomeCharacter.WelcomeCharacterKey, jsonData.ToString());
                PlayerPrefs.Save();
                return;
            }
        }

        // No entry matched, so a new one holding the id and both names is appended.
        JSONObject jsonAdd = new JSONObject();
        jsonAdd.AddField("id", inData.character_id);
        jsonAdd.AddField("spineName", spineName);
        jsonAdd.AddField("skinName", skinName);

        jsonData.Add(jsonAdd);

        PlayerPrefs.SetString(UGui.WelcomeCharacter.WelcomeCharacterKey, jsonData.ToString());
        PlayerPrefs.Save();
    }
}
