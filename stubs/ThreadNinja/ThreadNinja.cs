// Stand-in for the Thread Ninja library (CielaSpike): an async coroutine runs whole on the main
// loop, so the jumps between a background thread and Unity's thread have nothing to do.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
    public static class Ninja
    {
        public static readonly object JumpBack = new object();
        public static readonly object JumpToUnity = new object();
    }

    public class Task
    {
        internal bool done;

        public IEnumerator Wait()
        {
            while (!done) { yield return null; }
        }
    }

    public static class ThreadNinjaMonoBehaviourExtensions
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
        {
            task = new Task();
            return behaviour.StartCoroutine(Run(routine, task));
        }

        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine) =>
            StartCoroutineAsync(behaviour, routine, out _);

        static IEnumerator Run(IEnumerator routine, Task task)
        {
            while (routine.MoveNext())
            {
                if (routine.Current != Ninja.JumpBack && routine.Current != Ninja.JumpToUnity) { yield return routine.Current; }
            }
            task.done = true;
        }
    }
}
