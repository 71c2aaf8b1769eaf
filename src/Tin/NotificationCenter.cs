using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tin
{
    /// <summary>
    /// Named notifications for GameObjects. A posted name reaches only the objects observing that
    /// name: through the action given when observing, or else as SendMessage(name[, arg]).
    /// Destroyed observers are dropped.
    /// </summary>
    public class NotificationCenter : MonoBehaviour
    {
        class Observer
        {
            public GameObject obj;
            public Action action;
        }

        Dictionary<string, List<Observer>> observers = new Dictionary<string, List<Observer>>();

        /// <summary>
        /// Observing a name again replaces the earlier action.
        /// </summary>
        public void addObserver(GameObject obj, string notification, Action action = null)
        {
            List<Observer> list;
            if (!observers.TryGetValue(notification, out list))
            {
                list = new List<Observer>();
                observers[notification] = list;
            }

            Observer o = list.Find(x => x.obj == obj);
            if (o == null)
            {
                o = new Observer();
                o.obj = obj;
                list.Add(o);
            }
            o.action = action;
        }

        public void removeObserver(GameObject obj, string notification)
        {
            List<Observer> list;
            if (observers.TryGetValue(notification, out list))
                list.RemoveAll(x => x.obj == obj);
        }

        public void postNotification(string notification)
        {
            postNotification(notification, null);
        }

        public void postNotification(string notification, object arg)
        {
            List<Observer> list;
            if (!observers.TryGetValue(notification, out list))
                return;

            list.RemoveAll(x => x.obj == null);
            // A copy, so observers may come and go while it is sent.
            foreach (Observer o in list.ToArray())
            {
                if (o.obj == null || !list.Contains(o))
                    continue;
                if (o.action != null)
                    o.action();
                else if (arg == null)
                    o.obj.SendMessage(notification, SendMessageOptions.DontRequireReceiver);
                else
                    o.obj.SendMessage(notification, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
