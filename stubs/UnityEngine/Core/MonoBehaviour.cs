// Stand-in for Unity's MonoBehaviour (UnityEngine), for running the scripts outside the engine.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Lacks Unity's InvokeRepeating, CancelInvoke and StartCoroutine(string, object).
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool onEnableCalled;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Host.FindMethod(GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Host.StartCoroutine(this, Host.Invoke(this, method, null) as IEnumerator, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Host.StopCoroutines(this, c => c.routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Host.StopCoroutines(this, c => c == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Host.StopCoroutines(this, c => c.methodName == methodName);
        }

        public void Invoke(string methodName, float time)
        {
            Host.AddInvoke(this, methodName, time);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
