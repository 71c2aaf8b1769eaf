/*
 * Exposes the singleton instance's inspector _GameSpeed value through the static GameSpeed
 * property.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Tin;
using DG.Tweening;

namespace FF
{
    public class ConfigMaster : ResourceSingleton<ConfigMaster>
    {
        [Header("Global Properties")]
        public float _GameSpeed = 1.0f;

        public static float GameSpeed
        {
            get {return instance._GameSpeed; }
        }
        
        void Start()
        {
        }

        void Update()
        {
            
        }
    }
}
