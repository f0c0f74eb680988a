/*
 * Builds one chapter row per story table entry, then focuses the last story unit found among
 * active scene objects.
 */
using FullInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UGui
{
    public class AlbumStoryPage : MonoBehaviour
    {
        public GameObject Container;
        public AlbumChapterUnit ChapterUnit;
        protected List<AlbumChapterUnit> DataList;

        public void Refresh()
        {
            List<AlbumStoryTableData> dataList = AlbumStoryTableData.DataSource.Datas;

            DataList = Container.GetComponentsInChildren<AlbumChapterUnit>(ChapterUnit, dataList.Count);

            // The loop follows DataList.Count and reads dataList at the same index, so it relies
            // on the returned list being no longer than the table.
            for (int i = 0; i < DataList.Count; i++)
            {
                DataList[i].Refresh(dataList[i]);
            }

            AlbumStoryUnit[] Objs = UnityEngine.Object.FindObjectsOfType<AlbumStoryUnit>();
            if (Objs != null && Objs.Length > 0)
            {
                Objs[Objs.Length - 1].SetFocus(true);
            }
        }
    }
}
