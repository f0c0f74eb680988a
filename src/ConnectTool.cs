/*
 * A MonoBehaviour exposing a public Init method that takes no arguments.
 */
using UnityEngine;

public class ConnectTool : MonoBehaviour
{
    public void Init()
    {
    }
}
