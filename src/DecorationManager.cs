/*
 * Shows the player's applied decorations on a row of images. On Awake, each of the TypeCount slots
 * gets a decoration id from the save data or from DefaultPartIds. The record for that id is looked
 * up and its sprite loads into the image chosen by the record's type.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ZalviMex.NetworkData;

public class DecorationManager : MonoBehaviour
{
    // the decorations owen by player
    public List<Image> ImageDecorations;
    /// <summary>
    /// Fallback ids, indexed by slot, used when the player has no applied decorations.
    /// </summary>
    public List<int> DefaultPartIds;
    public const int TypeCount = 2;

    public DecorationManager()
    {
    }

    void Awake()
    {
        Reset();
    }

    public void Reset()
    {
        for (int _i = 0; _i < TypeCount; ++_i)
        {
            int _PItemid = PlayerDecorationId(_i);
            baseDecoration _item = ManagerData.GameData.GetDecoration(_PItemid);
            if (_item != null)
                Show(_item);
        }
    }

    public int PlayerDecorationId(int inTypeId)
    {
        // With no applied decorations, every slot falls back to DefaultPartIds, so that list needs
        // at least TypeCount entries.
        return ManagerSave.Player.ApplyDecorations == null || inTypeId >= TypeCount
            ? DefaultPartIds[inTypeId]
            : ManagerSave.Player.ApplyDecorations[inTypeId];
    }


    public void Show(baseDecoration inPart)
    {
        // The image is picked by the decoration's type value, so the ImageDecorations order must
        // follow that numbering.
        var iImage = ImageDecorations[(int)inPart.Type];
        ManagerBundle.GameBundle.GetSpriteAsyncNoDefault(inPart.PictureId, E_BundleKind.Base, iImage);
    }

    public void Show(int inDecorationId)
    {
        var _decoration = ManagerData.GameData.GetDecoration(inDecorationId);
        // An unknown id is ignored and leaves the image as it was.
        if (_decoration == null)
        {
            return;
        }
        Show(_decoration);
    }
}
