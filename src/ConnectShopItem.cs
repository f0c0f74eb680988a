/*
 * Gives a shop item use request the same Init-then-request shape as the other connection
 * components.
 */
using ZalviMex.NetworkData;
using System;
using UnityEngine;
public class ConnectShopItem : MonoBehaviour
{
    public void Init()
    {

    }

    public void RequestShopItemUse(int inItemId,unitCharacter inTarget, int inToyPlace, Action<bool, ResponseShoptItemUse> inCallback)
    {
    }
}
