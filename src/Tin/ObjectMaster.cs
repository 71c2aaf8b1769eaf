/*
 * Pools GameObjects so they can be reused instead of instantiated and destroyed each time. On
 * Start the component publishes its inspector-set parent and pools into static fields and
 * initialises the pools one after another; the static Spawn, Destroy and CreatePool calls work on
 * those statics, so Start has to run first. Each ObjectPool keeps every object it made in one
 * list, split between Available and Active, and each object carries an ObjectPoolReference back to
 * its pool so Destroy can return it. A pool grows past Initial on demand and shrinks back to
 * Maximum as objects come back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Tin {
    public class ObjectMaster : MonoBehaviour
    {
        [SerializeField] GameObject _PoolerParent;
        public static GameObject PoolerParent;
        
        [SerializeField] ObjectPool[] _Pools;
        public static List<ObjectPool> Pools;

        /// <summary>
        /// Without an assigned parent a new one is created and kept across scene loads. Pools are
        /// initialised in sequence, each coroutine finishing before the next starts.
        /// </summary>
        IEnumerator Start () 
        {
            if (_PoolerParent != null) {
                PoolerParent = _PoolerParent;
            } 
            else {
                PoolerParent = new GameObject ("Pooler Parent");
                DontDestroyOnLoad (PoolerParent);
            }

            Pools = new List<ObjectPool> ();
            Pools.AddRange (_Pools);

            for (int i=0; i<Pools.Count; i++) 
            {
                yield return StartCoroutine (Pools[i].Init_Routine ());
            }
        }

        public static bool Contains (string name) 
        {
            ObjectPool p = Pools.Find (x => x.Name == name);
            return p != null;
        }

        /// <summary>
        /// A null result means the named pool is at its limit. With t, the object takes t's
        /// position and rotation and is parented under t's parent, keeping that world pose.
        /// </summary>
        public static GameObject Spawn (string name, Transform t = null) 
        {
            GameObject g = Pools.Find (x => x.Name == name).Spawn ();
            if (g == null) {
                return g;
            }
            g.GetComponent<ObjectPoolReference> ().OnCreate ();
            if (t != null) {
                g.transform.position = t.transform.position;
                g.transform.rotation = t.transform.rotation;
                g.transform.SetParent (t.transform.parent, true);
            }
            return g;
        }
        public static GameObject Spawn (GameObject type) 
        {
            GameObject g = Pools.Find (x => x.Object == type).Spawn ();
            if (g == null) {
                return g;
            }
            g.GetComponent<ObjectPoolReference> ().OnCreate ();
            return g;
        }
        /// <summary>
        /// Objects carrying a pool reference go back to their pool; anything else is destroyed by
        /// Unity.
        /// </summary>
        public static void Destroy (GameObject o) 
        {
            ObjectPoolReference r = o.GetComponent <ObjectPoolReference>();
            if (r != null && r.Ref != null)
                r.Ref.Pool.Unspawn (o);
            else 
                UnityEngine.Object.Destroy (o);
        }

// CREATION

        public static ObjectPool CreatePool (GameObject o, int num = 0) 
        {
            // The constructor initialises the pool synchronously, so it can spawn as soon as it is
            // added.
            ObjectPool p = new ObjectPool (o, num);
            Pools.Add (p);
            return p;
        }

// SUB CLASSES

        [System.Serializable]
        public class ObjectPool 
        {
            public string Name;
            public GameObject Object;
            public int Initial;
            public int Maximum;
            public int Overflow;

            GameObject _parent = null;

            int _total;

            List<GameObject> _objectlist;
            public List<GameObject> Available;
            public List<GameObject> Active;

            public ObjectPoolInfo Info;

            public ObjectPool (GameObject obj, int num) 
            {
                Object = obj;
                Name = "Pool - " + Object.name;
                Initial = num;
                Info = new ObjectPoolInfo (0.0f);
                IEnumerator init = Init_Routine ();
                // Drains the coroutine in place; yield return null just continues the loop, so all
                // Initial objects exist when the constructor returns.
                while (init.MoveNext ()) { }
            }

            bool initialised = false;

            /// <summary>
            /// Takes the first available object or creates one when none is free, returning null
            /// when AddAvailable refuses. A newly created object is put in Available by
            /// CreateObject and moved to Active below.
            /// </summary>
            public GameObject Spawn () 
            {
                GameObject g;
                if (Available.Count == 0) 
                    g = AddAvailable ();
                else    
                    g = Available[0];

                if (g == null) 
                {
                    return g;
                }

                Active.Add (g);
                Available.Remove (g);
                g.SetActive (true);
                return g;
            }
            public void Unspawn (GameObject o) 
            {
                if (!Active.Contains (o)) 
                    return;

                Active.Remove (o);
                // Above Maximum the returned object is destroyed instead of kept: with Maximum 5,
                // a pool holding 8 destroys returns until it holds 5, after which returns go back
                // to Available.
                if (_total > Maximum)
                {
                    _objectlist.Remove (o);
                    _total--;
                    GameObject.Destroy (o);
                }
                else 
                {
                    Available.Add (o);
                    ResetToParent (o);
                } 
            }

            public void Init(MonoBehaviour m) 
            {
                if (initialised) {
                    return;
                }
                m.StartCoroutine (Init_Routine ());
            }
            public IEnumerator Init_Routine () 
            {
                if (initialised)
                    yield break;
                initialised = true;
                // Raises Maximum to Initial, so a pool from CreatePool, whose Maximum starts at 0,
                // ends with Maximum equal to its starting size.
                if (Maximum < Initial)
                {
                    Maximum = Initial;
                }
                _objectlist = new List<GameObject>();
                Available = new List<GameObject>();
                Active = new List<GameObject>();
                _total = 0;

                int to_create = Mathf.Clamp (Initial, 0, Maximum);
                if (to_create <= 0)
                    yield break;

                float currtime = Time.time;
                float checktime = Time.time;

                while (to_create > 0)
                {
                    CreateObject ();
                    to_create--;

                    checktime = Time.time;
                    // Yields a frame only once Time.time has moved on by more than three frame
                    // deltas since the last yield.
                    if (checktime - currtime > Time.deltaTime * 3.0f)
                    {
                        currtime = checktime;
                        yield return null;
                    }
                }
            }

            GameObject CreateObject () 
            {
                GameObject g = GameObject.Instantiate (Object);
                // The reference lets ObjectMaster.Destroy find this pool again, and carries the
                // pool's Info.
                var r = g.AddComponent<ObjectPoolReference> ();
                r.Init (new PoolReference (this), Info);
                ResetToParent (g);
                _objectlist.Add (g);
                Available.Add (g);
                _total = _objectlist.Count;
                return g;
            }
            void ResetToParent (GameObject o) 
            {
                if (_parent == null)
                {
                    _parent = new GameObject (Name);
                }
                // Re-parented on each call, keeping the pool's holder under the shared
                // PoolerParent.
                _parent.transform.SetParent (PoolerParent.transform);
                o.transform.SetParent (_parent.transform);
                o.transform.localPosition = Vector3.zero;
                o.SetActive (false);
            }
            GameObject AddAvailable () 
            {
                // Refuses only when the count already exceeds Maximum plus Overflow: with Maximum
                // 5 and Overflow 2, creation still happens at 7, so up to 8 objects can exist.
                if (_total > Maximum + Overflow) {
                    return null;
                }
                return CreateObject ();
            }

            /// <summary>
            /// Drops an object from every list without destroying it, then recounts _total.
            /// </summary>
            public void Remove (ObjectPoolReference o) 
            {
                if (Active.Contains (o.gameObject)) 
                    Active.Remove (o.gameObject);
                if (Available.Contains (o.gameObject)) 
                    Available.Remove (o.gameObject);
                if (_objectlist.Contains (o.gameObject)) 
                    _objectlist.Remove (o.gameObject);

                _total = _objectlist.Count;
            }

            public GameObject GetParent()
            {
                return _parent;
            }

        }

        [System.Serializable]
        public class PoolReference 
        {
            public ObjectPool Pool;
            public PoolReference (ObjectPool p) 
            {
                Pool = p;
            }
        }

        public enum ObjectPoolInfoState {
            None, Destroy, Deactivate
        }

        [System.Serializable]
        public struct ObjectPoolInfo 
        {
            public float Delay;
            public float Lifetime;
            public bool LifetimeFromParticles;
            public ObjectPoolInfoState DeathState;
            /// <summary>
            /// A positive lifetime selects Destroy as the death state; zero or negative selects
            /// None.
            /// </summary>
            public ObjectPoolInfo (float t) 
            {
                Lifetime = t;
                LifetimeFromParticles = false;
                Delay = 0.0f;
                if (Lifetime > 0.0f) {
                    DeathState = ObjectPoolInfoState.Destroy;
                }
                else {
                    DeathState = ObjectPoolInfoState.None;
                }
            }
        }

    }
}
