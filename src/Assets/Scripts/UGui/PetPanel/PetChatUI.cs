using DG.Tweening;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;

public class PetChatUI : MonoBehaviour
{

    public PetChatUI()
    {

    }
}
