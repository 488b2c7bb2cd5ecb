// Stand-in for the Unity engine (coroutines): written for this project, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction { }
    public sealed partial class WaitForSeconds : YieldInstruction { internal readonly float s; public WaitForSeconds(float seconds) => s = seconds; }
    public partial class WaitForSecondsRealtime { public float waitTime { get; set; } public WaitForSecondsRealtime(float time) => waitTime = time; }

    public sealed partial class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new();
        internal bool done;
        object wait;
        int frame;
        double until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner; root = routine; stack.Push(routine);
            Engine.routines.Add(this);
        }

        /// <summary>
        /// Other yielded values, such as an AsyncOperation or CustomYieldInstruction, resume next
        /// frame here; Unity waits for them to finish.
        /// </summary>
        internal bool Ready() => !done && Time.frameCount > frame && wait switch
        {
            WaitForSeconds => Time.t >= until,
            WaitForSecondsRealtime => Time.realT >= until,
            Coroutine c => c.done,
            _ => true
        };

        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more = false;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); }
                if (done) return;
                if (!more) { stack.Pop(); if (stack.Count == 0) Stop(); continue; }
                wait = top.Current;
                if (wait is IEnumerator e2) { stack.Push(e2); continue; }
                frame = Time.frameCount;
                until = wait is WaitForSeconds w ? Time.t + w.s : wait is WaitForSecondsRealtime r ? Time.realT + r.waitTime : 0;
                return;
            }
        }

        internal void Stop()
        {
            done = true;
            owner.routines.Remove(this);
            Engine.routines.Remove(this);
        }
    }
}
