// Stand-in for Unity's MonoBehaviour and coroutines (engine stand-in, not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Script base. Awake, OnEnable, Start, Update, OnDisable and OnDestroy are found by name,
    /// public or not, as Unity does; an exception from one is logged and the frame goes on.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal void doAwake()
        {
            awoken = true;
            call("Awake");
            if (enabledFlag && !destroyed && gameObject.isLiveActive) call("OnEnable");
        }

        internal void call(string method)
        {
            MethodInfo m = find(GetType(), method);
            if (m is null) return;
            try
            {
                if (m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator e) StartCoroutine(e);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        static MethodInfo find(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
                for (Type t = type; m is null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                return methods[(type, name)] = m;
            }
        }

        /// <summary>Runs the iterator at once up to its first yield. On an inactive object it logs an error and returns null.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine is null) throw new NullReferenceException("routine is null");
            if (destroyed || gameObject is null || !gameObject.isLiveActive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.step();
            return c;
        }
    }

    public class YieldInstruction { }

    /// <summary>Resumes once that much game time has passed (never in the frame it was yielded).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Resumes at the end of the current frame, after the other coroutines.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running coroutine; yielding it waits until it finishes. Yielding an IEnumerator starts it nested.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        object wait;
        int waitFrame;
        double waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal bool waitsEndOfFrame => wait is WaitForEndOfFrame;

        internal bool ready()
        {
            if (Engine.frameCount <= waitFrame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Engine.time >= waitUntil;
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        internal void step()
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (done) return;                    // stopped while running (e.g. it deactivated its object)
            if (!more)
            {
                done = true;                     // a coroutine waiting on this one goes on at once
                foreach (Coroutine c in Engine.coroutines.ToArray()) if (!c.done && c.wait == this) c.step();
                return;
            }
            wait = routine.Current;
            waitFrame = Engine.frameCount;
            if (wait is WaitForSeconds w) waitUntil = Engine.time + w.seconds;
            else if (wait is IEnumerator nested) wait = owner.StartCoroutine(nested);
        }
    }
}
