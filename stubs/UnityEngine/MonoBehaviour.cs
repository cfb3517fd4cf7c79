// Stand-in for the Unity engine: scripts, coroutines and invokes.
// Written from Unity's documented behaviour for the members that src/ calls; no Unity source.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        internal override void OnEnabled()
        {
            Engine.Send(this, "OnEnable");
        }

        internal override void OnDisabled()
        {
            Engine.Send(this, "OnDisable");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { Owner = this, Routine = routine };
            co.Step();
            if (!co.Done) Engine.Coroutines.Add(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.Done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.Coroutines)
                if (co.Owner == this) co.Done = true;
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.Invokes.Add(new Engine.Invoke { Owner = this, Method = methodName, Next = Time.time + time, Rate = repeatRate });
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal bool Done;
        private object wait;
        private int readyFrame;
        private float until;

        // Runs the routine to its next yield and notes what it waits for.
        internal void Step()
        {
            if (!Routine.MoveNext())
            {
                Done = true;
                return;
            }
            wait = Routine.Current;
            readyFrame = Engine.FrameCount + 1;
            if (wait is WaitForSeconds ws) until = Time.time + ws.Seconds;
            if (wait is WaitForSecondsRealtime wr) until = Time.realtimeSinceStartup + wr.Seconds;
        }

        internal bool Ready()
        {
            switch (wait)
            {
                case WaitForSeconds _: return Time.time >= until;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= until;
                case Coroutine inner: return inner.Done;
                case AsyncOperation op: return op.isDone;
                default: return Engine.FrameCount >= readyFrame;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSecondsRealtime(float time)
        {
            Seconds = time;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone
        {
            get { return true; }
        }
    }
}
