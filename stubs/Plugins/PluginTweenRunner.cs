// Stands in for the update loops of the tween plug-ins (DOTween, LeanTween, GoKit): one hidden object steps their tweens each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginTweenRunner : MonoBehaviour
{
    static PluginTweenRunner runner;
    readonly List<Func<bool>> steps = new List<Func<bool>>();

    // step is called once a frame with Time.deltaTime elapsed and returns false when the tween is over.
    internal static void Add(Func<bool> step)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("[PluginTweenRunner]");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<PluginTweenRunner>();
        }
        runner.steps.Add(step);
    }

    void Update()
    {
        foreach (Func<bool> step in steps.ToArray())
        {
            bool more = false;
            try
            {
                more = step();
            }
            finally
            {
                if (!more)
                    steps.Remove(step);
            }
        }
    }
}
