/*
 * Keeps one component per Framework subtype and routes named events to registered receivers, from
 * a lazily created singleton that survives scene loads. GetFramework finds a framework by exact
 * type or builds it on a child object. RegisterEvent keeps one callback per receiver per event;
 * SendMessage queues for delivery in LateUpdate, while SendMessageImmediately calls back at once.
 * After quitting, Instance can return null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Util
{
    public class FrameworkManager : MonoBehaviour
    {
        public delegate void EventCallback(string inEvent, object data);

        #region SingleTone
        private static FrameworkManager _instance;
        public static FrameworkManager Instance
        {
            get
            {
                // Unity's == treats a destroyed object as null. Once IsQuit is set, no replacement
                // is created.
                if (_instance == null && !IsQuit)
                {
                    GameObject go = new GameObject
                    {
                        name = "FrameworkManager",
                    };
                    _instance = go.AddComponent<FrameworkManager>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 砍掉FrameworkManager(會清除掉上面的Framework)
        /// </summary>
        public static void Destroy()
        {
            if (_instance != null)
            {
                Destroy(_instance.gameObject);
                // Destroy takes effect only at the end of the frame, so clearing the field lets
                // the next Instance read build a new manager straight away.
                _instance = null;
            }
        }

        public static bool IsQuit
        {
            get;
            set;
        }
        #endregion

        private readonly List<Framework> _frameworks = new List<Framework>();
        private readonly Dictionary<string, Dictionary<MonoBehaviour, EventCallback>> _eventCallbacks = new Dictionary<string, Dictionary<MonoBehaviour, EventCallback>>();
        private readonly Queue<Message> _messageQueue = new Queue<Message>();

        /// <summary>
        /// Holds the live receiver dictionary rather than a copy, so registrations changed before
        /// LateUpdate change who is called.
        /// </summary>
        private class Message
        {
            public Message(string gameEvent, Dictionary<MonoBehaviour, EventCallback> callbacks, object data)
            {
                ReceivedEvent = gameEvent;
                Callbacks = callbacks;
                Data = data;
            }

            public string ReceivedEvent { get; private set; }
            public Dictionary<MonoBehaviour, EventCallback> Callbacks { get; private set; }
            public object Data { get; private set; }
        }

        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                // A second manager placed in a scene removes itself and the first one is kept.
                Destroy(gameObject);
            }
            else
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
                Random.seed = Random.Range(0, int.MaxValue);
            }
        }

        private void OnApplicationQuit()
        {
            IsQuit = true;
        }

        #region Framework & AddFramework
        public static T GetFramework<T>() where T : Framework
        {
            foreach (Framework component in Instance._frameworks)
            {
                // Matches only the exact runtime type, so asking for a base class never returns a
                // subclass instance.
                if (component.GetType() == typeof(T))
                {
                    return (T)component;
                }
            }
            Debug.Log("Framework not found: " + typeof(T) + ",will be generated automatically.");
            return Instance.AddFramework<T>();
        }

        public T AddFramework<T>() where T : Framework
        {
            Framework old = _frameworks.Find(x => x.GetType() == typeof(T));
            if (old != null)
            {
                Debug.LogWarning("Framework has already been added: " + typeof(T));
                return (T)old;
            }
            GameObject go = new GameObject(typeof(T).Name);
            go.transform.parent = transform;
            Framework component = go.AddComponent<T>();
            _frameworks.Add(component);
            // Renames the object to the full type name, namespace included, replacing the short
            // name used at creation.
            go.name = _frameworks[_frameworks.Count - 1].GetType().ToString();
            return (T)component;
        }
        #endregion

        #region Register & Send Message
        public void RegisterEvent(string gameEvent, MonoBehaviour receiver, EventCallback callback)
        {
            Dictionary<MonoBehaviour, EventCallback> dic;
            if (_eventCallbacks.TryGetValue(gameEvent, out dic))
            {
                // After the warning the new callback replaces the old one, so a receiver holds at
                // most one callback per event.
                if (dic.ContainsKey(receiver))
                {
                    Debug.LogWarning("Callback registration duplicated (" + receiver.name + ":" + gameEvent + ")");
                }
                dic[receiver] = callback;
            }
            else
            {
                dic = new Dictionary<MonoBehaviour, EventCallback>();
                dic[receiver] = callback;
                _eventCallbacks[gameEvent] = dic;
            }
        }

        public void UnRegisterEvent(string gameEvent, MonoBehaviour receiver)
        {
            if (_eventCallbacks.ContainsKey(gameEvent))
            {
                // An emptied inner dictionary stays in the map; an unknown receiver is a no-op.
                _eventCallbacks[gameEvent].Remove(receiver);
            }
        }

        public void SendMessage(string gameEvent)
        {
            SendMessage(gameEvent, null);
        }

        public void SendMessage(string gameEvent, object data)
        {
            Debug.Log("SendMessage:[" + gameEvent + "],[" + (data == null ? "null" : data.ToString()) + "]");
            Dictionary<MonoBehaviour, EventCallback> dic;
            // The send is logged even when nobody is registered; such events are dropped rather
            // than queued, and later registrations do not receive them.
            if (!_eventCallbacks.TryGetValue(gameEvent, out dic))
            {
                return;
            }
            Message message = new Message(gameEvent, dic, data);
            _messageQueue.Enqueue(message);
        }

        public void SendMessageImmediately(string gameEvent)
        {
            SendMessageImmediately(gameEvent, null);
        }

        public void SendMessageImmediately(string gameEvent, object data)
        {
            Dictionary<MonoBehaviour, EventCallback> dic;
            if (!_eventCallbacks.TryGetValue(gameEvent, out dic))
            {
                return;
            }
            // Enumerates a copy so callbacks can register or unregister during delivery without
            // breaking the loop.
            foreach (KeyValuePair<MonoBehaviour, EventCallback> pair in new List<KeyValuePair<MonoBehaviour, EventCallback>>(dic))
            {
                // Receivers destroyed without unregistering are logged and skipped but stay
                // registered.
                if (pair.Key == null)
                {
                    Debug.LogError(string.Format("Send event failed {0}: event receiver may have already been destroyed.", gameEvent));
                    continue;
                }
                pair.Value(gameEvent, data);
            }
        }

        private void LateUpdate()
        {
            ProcessMessageQueue();
        }

        private void ProcessMessageQueue()
        {
            // Runs until the queue is empty, so messages sent by callbacks are delivered in the
            // same LateUpdate, after those already queued.
            while (_messageQueue.Count > 0)
            {
                Message message = _messageQueue.Dequeue();
                foreach (KeyValuePair<MonoBehaviour, EventCallback> pair in new List<KeyValuePair<MonoBehaviour, EventCallback>>(message.Callbacks))
                {
                    if (pair.Key == null)
                    {
                        Debug.LogError(string.Format("Send event failed {0}: event receiver may have already been destroyed.",
                                                     message.ReceivedEvent));
                        continue;
                    }
                    pair.Value(message.ReceivedEvent, message.Data);
                }
            }
        }
        #endregion
    }
}
