/*
 * Serializable album team entry holding team ids, a gift list and two localized messages, with
 * localization key strings derived from ID.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


[Serializable]
public struct baseAlbumTeam
{
    public const string LocalizeKeyTitle = "{0}_Title";
    public const string LocalizeKeyDescription = "{0}_Description";

    public baseLocalMessage LocalizeTitle;
    public baseLocalMessage LocalizeDescription;
    public bool Enable;
    public int ID;
    public List<int> TeamList;
    public List<baseGift> GiftList;

    public string KeyTitle
    {
        get
        {
            // With ID 7 this gives "7_Title". Title below reads LocalizeTitle and does not use
            // this key.
            return string.Format(LocalizeKeyTitle, ID);
        }
    }

    public string Title
    {
        get
        {
            return LocalizeTitle.GetMessage();
        }
    }

    public string KeyDescription
    {
        get
        {
            return string.Format(LocalizeKeyDescription, ID);
        }
    }

    public string Description
    {
        get
        {
            return LocalizeDescription.GetMessage();
        }
    }

    /// <summary>
    /// Because this is a struct, its lists and messages stay null until Init runs. Calling Init on
    /// a copy, such as one read out of a list, leaves the stored value unchanged.
    /// </summary>
    public void Init()
    {
        Enable = true;
        TeamList = new List<int>();
        GiftList = new List<baseGift>();
        LocalizeTitle = new baseLocalMessage();
        LocalizeDescription = new baseLocalMessage();
    }
}
