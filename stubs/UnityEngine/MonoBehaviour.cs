// Stand-in for Unity's UnityEngine.MonoBehaviour (Unity is not here): coroutines and invokes, run by EngineHost.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, -1f);
        }

        /// <summary>
        /// A repeat rate of zero or below calls the method once and throws nothing here; Unity
        /// calls once only for a rate of exactly zero and throws a UnityException for any other
        /// rate up to 0.00001.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            StartCoroutine(InvokeRoutine(methodName, time, repeatRate));
        }

        public void CancelInvoke()
        {
            EngineHost.StopCoroutines(this, "invoke ");
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.StopCoroutines(this, "invoke " + methodName);
        }

        private IEnumerator InvokeRoutine(string methodName, float time, float repeatRate)
        {
            EngineHost.LabelCurrent("invoke " + methodName);
            yield return time > 0f ? new WaitForSeconds(time) : null;
            do
            {
                EngineHost.SendMessage(this, methodName);
                if (repeatRate > 0f)
                {
                    yield return new WaitForSeconds(repeatRate);
                }
            }
            while (repeatRate > 0f);
        }
    }
}
