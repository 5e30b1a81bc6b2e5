// Stand-in for Unity's UnityEngine.MonoBehaviour: base of the scripts; the engine sends it messages by name, and it
// runs coroutines.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool Awakened;
        internal bool Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartRoutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = Engine.FindMessage(GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            return Engine.StartRoutine(this, (IEnumerator)method.Invoke(this, args), methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopRoutines(this, co => co.Routine == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopRoutines(this, co => co.MethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.StopRoutines(this, co => true);
        }
    }
}
