// Stand-in of the Unity engine (the engine can't be had here): MonoBehaviour with Invoke and
// coroutines; the frame loop in Engine.cs runs them.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Calls the method of that name, public or private, after time seconds.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            Engine.Schedule(new Engine.Routine { owner = this, method = methodName, due = Engine.now + time });
        }

        /// <summary>
        /// Runs the first step at once; yield null waits a frame, WaitForSeconds its time.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(Engine.Schedule(new Engine.Routine { owner = this, steps = routine }));
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.routines.RemoveAll(r => r.steps == routine);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
