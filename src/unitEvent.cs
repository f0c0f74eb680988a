/*
 * Declares an empty event unit whose constructor does nothing.
 */
using UnityEngine;
using ZalviMex;

using Cyrivan.Utilitys;



public class unitEvent
{
    public unitEvent()
    {
    }
}
