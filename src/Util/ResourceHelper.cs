/*
 * Loads prefabs from Unity's Resources folders, instantiates them, and returns either the new
 * GameObject or a component of type T on it, logging the elapsed time. Load works synchronously.
 * LoadAsyncAsset is a coroutine that has to be started with StartCoroutine, and it reports its
 * result through a callback.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Util
{
    public class ResourceHelper
    {
        /// <summary>
        /// Milliseconds above which a successful component load is logged; GameObject loads are
        /// always logged.
        /// </summary>
        const int LogTime = 30;

        public static T LoadPrefab<T>(string inFxName) where T : class
        {
            // LoadPrefab<T>("Boom") loads the Resources path Prefabs/Boom.
            string pname = "Prefabs/" + inFxName;
            return Load<T>(pname);
        }

        public static T Load<T>(string inPrefabPathName) where T : class
        {
            Stopwatch watch = Stopwatch.StartNew();
            UnityEngine.Object presource = Resources.Load(inPrefabPathName);
            if (presource == null)
            {
                watch.Stop();
                Debug.LogError("Load " + inPrefabPathName + " failed , spend time[" + watch.ElapsedMilliseconds + "]ms");
                return default(T);
            }

	        // An asset that is not a GameObject, such as a texture, makes the as-cast yield null
	        // and takes the failure branch.
	        GameObject pgameObject = UnityEngine.Object.Instantiate(presource) as GameObject;

            if (pgameObject == null)
            {
                watch.Stop();
                Debug.LogError("Instantiate " + inPrefabPathName + " failed , spend time[" + watch.ElapsedMilliseconds + "]ms");
                return default(T);
            }

            if (typeof(T) == typeof(GameObject))
            {
                watch.Stop();
                Debug.Log("Load " + inPrefabPathName + " as GameObject success , spend time[" + watch.ElapsedMilliseconds + "]ms");
                // ChangeType returns the object unchanged, because the types already match.
                return (T)Convert.ChangeType(pgameObject, typeof(T));
            }
            else
            {
                watch.Stop();
                // 非GAMEOBJECT類型 加入額外log
                if (watch.ElapsedMilliseconds > LogTime)
                {
                    Debug.Log("Load " + inPrefabPathName + " as " + typeof(T).Name + " success , spend time[" + watch.ElapsedMilliseconds + "]ms");
                }

                // GetComponent looks on the root object only; a T missing there gives null.
                return pgameObject.GetComponent(typeof(T)) as T;
            }
        }

        public static IEnumerator LoadAsyncAsset<T>(string inPrefabPathName, Action<T> inFinishCallback) where T : class
        {
            Stopwatch watch = Stopwatch.StartNew();
            ResourceRequest resReq = Resources.LoadAsync(inPrefabPathName);
            // Polled once per frame, so the stopwatch includes the frames spent waiting.
            while (!resReq.isDone)
            {
                yield return null;
            }

            // Without a callback the asset is loaded, but it is neither checked nor instantiated.
            if (inFinishCallback == null)
            {
                watch.Stop();
                Debug.Log("LoadAsync " + inPrefabPathName + " success , spend time[" + watch.ElapsedMilliseconds + "]ms");
                yield break;
            }

            if (resReq.asset == null)
            {
                watch.Stop();
                Debug.LogError("LoadAsync " + inPrefabPathName + " failed , spend time[" + watch.ElapsedMilliseconds + "]ms");

                inFinishCallback(null);
                yield break;
            }

            GameObject pgameObject = UnityEngine.Object.Instantiate(resReq.asset) as GameObject;
            if (pgameObject == null)
            {
                watch.Stop();
                Debug.LogError("Instantiate Async " + inPrefabPathName + " failed , spend time[" + watch.ElapsedMilliseconds + "]ms");

                inFinishCallback(null);
                yield break;
            }

            if (typeof(T) == typeof(GameObject))
            {
                watch.Stop();
                Debug.Log("LoadAsync " + inPrefabPathName + " as GameObject success , spend time[" + watch.ElapsedMilliseconds + "]ms");
                inFinishCallback(pgameObject as T);
                yield break;
            }

            watch.Stop();
            Debug.Log("LoadAsync " + inPrefabPathName + " as " + typeof(T).Name + " success , spend time[" + watch.ElapsedMilliseconds + "]ms");
            // The component lookup mirrors Load: null when the root lacks T.
            inFinishCallback(pgameObject.GetComponent(typeof(T)) as T);
        }
    }
}
