/*
 * An empty component with only a parameterless constructor.
 */
using UnityEngine;

public class PageButtonUI : MonoBehaviour
{
    public PageButtonUI()
    {
    }


}
