/*
 * Keeps a static registry of named entities, each tied to a MonoBehaviour, and relays show, hide,
 * toggle, kill and free-form messages to that behaviour through Unity's SendMessage. An entity
 * joins the registry in Init, which must run before any call that reaches parent. The static
 * helpers look an entity up by id and call its instance methods, which pack arguments into a
 * Hashtable keyed arg0, arg1 and so on. Every send uses DontRequireReceiver, so a behaviour
 * without a matching method is skipped without error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tin.Dictionaries;
using UnityEngine;


namespace Mercury
{
    [Serializable]
    public class MercuryEntity
    {
        public delegate void OnKill(string name);
        public delegate void OnMessage(string msg, params object[] o);
        public delegate void OnShow(string name);


        public string MMID;
        public string MMType;
        public StringSet Properties;

        /// <summary>
        /// Shared by every instance and keyed by MMID; Init adds entries and Kill removes them.
        /// </summary>
        public static Set<MercuryEntity> entities = new Set<MercuryEntity>();
        protected MonoBehaviour parent;

        /// <summary>
        /// Reads go through GetEntity, which converts the key with SetKeys.ToKey, while writes
        /// store under the raw string.
        /// </summary>
        public MercuryEntity this[string s]
        {
            get
            {
                return GetEntity(s);
            }
            set
            {
                MercuryEntity.entities[s] = value;
            }
        }

        public MonoBehaviour GetParent() { return parent; }

        /// <summary>
        /// Only an empty MMID falls back to the GameObject's name. If the id is already held by an
        /// entity whose parent is set, this one stays out of the registry, though its parent is
        /// still assigned; an entry with no parent is overwritten.
        /// </summary>
        public void Init(MonoBehaviour p)
        {
            parent = p;

            if (MMID == string.Empty)
                MMID = p.transform.name;

            if (entities.ContainsKey(MMID)
                && entities[MMID] != null
                && entities[MMID].parent != null)
                return;
            else
                entities[MMID] = this;
        }

        public static MercuryEntity GetEntity(string name)
        {
            MercuryEntity mme;
            if (MercuryEntity.entities.TryGetValue(SetKeys.ToKey(name), out mme))
                return mme;
            return null;
        }

        /// <summary>
        /// Expects the keys MMID, message and args. When args is not itself a Hashtable it is
        /// wrapped, so args = 5 reaches the receiver as {arg0: 5}.
        /// </summary>
        public static void SendMessage(Hashtable bb)
        {
            MercuryEntity mme = MercuryEntity.entities[bb["MMID"] as string];

            if (mme == null)
            {
                Debug.LogError("COULDN'T FIND MERCURY ENTITY " + bb["MMID"]);
                return;
            }

            Hashtable ht = bb["args"] as Hashtable;

            if (ht == null)
            {
                ht = new Hashtable();
                ht["arg0"] = bb["args"];
            }
            mme.SendMessage(bb["message"] as string, ht);
        }

        public virtual void SendMessage(string msg, Hashtable o)
        {
            parent.SendMessage(msg, o, SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>
        /// SendMessage("Open", "door", 3) delivers {arg0: "door", arg1: 3}, and no arguments
        /// deliver an empty table; a single Hashtable argument binds to the overload above instead.
        /// </summary>
        public virtual void SendMessage(string msg, params object[] o)
        {
            Hashtable ht = new Hashtable();
            for (int i = 0; i < o.Length; i++)
            {
                ht["arg" + i] = o[i];
            }

            parent.SendMessage(msg, ht, SendMessageOptions.DontRequireReceiver);
        }
        public static void ShowEntity(string name)
        {
            if (MercuryEntity.entities.ContainsKey(name))
            {
                MercuryEntity.entities[name].Show(true);
            }
        }
        public static void HideEntity(string name)
        {
            if (MercuryEntity.entities.ContainsKey(name))
            {
                MercuryEntity.entities[name].Show(false);
            }
        }
        public static void ToggleEntity(string name)
        {
            if (MercuryEntity.entities.ContainsKey(name))
            {
                MercuryEntity.entities[name].Show(null);
            }
        }


        /// <summary>
        /// The nullable flag is passed unchanged under state, and ToggleEntity sends null, leaving
        /// its meaning to the MMShowEntity receiver.
        /// </summary>
        public virtual void Show(bool? active = null)
        {
            Hashtable ht = new Hashtable();
            ht["state"] = active;
            parent.SendMessage("MMShowEntity", ht, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Returns false when nothing is registered under name, and true once Kill has been called.
        /// </summary>
        public static bool KillEntity(string name, bool record = true)
        {
            if (MercuryEntity.entities.ContainsKey(name))
            {
                MercuryEntity.entities[name].Kill(record);

                return true;
            }
            return false;
        }

        public virtual void Kill(bool record)
        {
            parent.SendMessage("MMKillEntity", SendMessageOptions.DontRequireReceiver);
            // The entity leaves the registry after its parent is told, so the same id can be
            // registered again; a duplicate that was never registered leaves the holder of its id.
            if (entities.ContainsKey(MMID) && entities[MMID] == this)
                entities.Remove(MMID);
        }
    }
}
