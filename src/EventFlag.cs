/*
 * Holds a single event ID, which Init resets to zero.
 */
using UnityEngine;

using Cyrivan.Utilitys;


public struct EventFlag
{
    public int EventID;
    public void Init()
    {
        EventID = 0;
    }
}
