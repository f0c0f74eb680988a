/*
 * Wiki album page; its Refresh and OnDestroy have empty bodies.
 */
using FullInspector;
using UnityEngine;

namespace UGui
{
    public class AlbumWikiPage : MonoBehaviour
    {
        void OnDestroy()
        {
        }

        public void Refresh()
        {
        }
    }
}
