/*
 * Reuses GameObjects per prefab: CreatePooled pops a pooled copy or instantiates one and records
 * its prefab, and DestroyPooled deactivates a recorded copy and pushes it back. Objects not made
 * here are destroyed outright.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GameObject 物件池: 依 prefab 重用回收的實體
/// </summary>
public static class ObjectPoolManager
{
    static Dictionary<GameObject, Stack<GameObject>> Pools = new Dictionary<GameObject, Stack<GameObject>>();
    static Dictionary<GameObject, GameObject> PrefabOf = new Dictionary<GameObject, GameObject>();

    public static GameObject CreatePooled(GameObject inPrefab, Vector3 inPos, Quaternion inRot)
    {
        if (inPrefab == null)
            return null;
        Stack<GameObject> tPool;
        GameObject tObj = null;
        if (Pools.TryGetValue(inPrefab, out tPool))
            while (tObj == null && tPool.Count > 0)
                tObj = tPool.Pop();
        if (tObj == null)
        {
            tObj = Object.Instantiate(inPrefab, inPos, inRot);
            // Only new instances are recorded here; a reused one keeps the entry it got when first
            // made.
            PrefabOf[tObj] = inPrefab;
        }
        tObj.transform.position = inPos;
        tObj.transform.rotation = inRot;
        tObj.SetActive(true);
        return tObj;
    }

    public static void DestroyPooled(GameObject inObj)
    {
        GameObject tPrefab;
        if (inObj == null)
            return;
        if (!PrefabOf.TryGetValue(inObj, out tPrefab))
        {
            Object.Destroy(inObj);
            return;
        }
        inObj.SetActive(false);
        if (!Pools.ContainsKey(tPrefab))
            Pools[tPrefab] = new Stack<GameObject>();
        // The Contains check keeps a double release from pushing the same object twice; it scans
        // the whole stack, so its cost grows with pool size.
        if (!Pools[tPrefab].Contains(inObj))
            Pools[tPrefab].Push(inObj);
    }
}
