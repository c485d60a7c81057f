// Stand-in for the Unity engine (not the engine): behaviours, coroutines, the fixed-step clock and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Runs the routine at once up to its first yield; the frames step it on.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, body = routine };
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
        }

        public void StopAllCoroutines()
        {
            Engine.coroutines.RemoveAll(c => c.owner == this);
        }
    }

    internal class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator body;
        internal long resumeFrame;

        internal void Step()
        {
            if (!body.MoveNext())
            {
                Engine.coroutines.Remove(this);
                return;
            }
            // Any yield other than WaitForSeconds, WaitForEndOfFrame included, resumes on the next
            // frame here, while Unity resumes WaitForEndOfFrame later in the same frame.
            long frames = body.Current is WaitForSeconds wait ? (long)Math.Ceiling(wait.seconds * Engine.FrameRate - 1e-6) : 1;
            resumeFrame = Engine.frame + Math.Max(1, frames);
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

    public class WaitForEndOfFrame
    {
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 s here, while Unity reports the real duration of the last frame.
        /// </summary>
        public static float deltaTime => 1f / Engine.FrameRate;

        public static float realtimeSinceStartup => (float)((double)Engine.frame / Engine.FrameRate);
    }

    /// <summary>
    /// What the engine's player loop does; the host calls Frame once a frame.
    /// </summary>
    public static class Engine
    {
        public const int FrameRate = 60;
        internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static long frame;

        public static IEnumerable<GameObject> Objects => objects;

        /// <summary>
        /// Empties the scene and sets the clock, the input and the GL record back, as a new run has them.
        /// </summary>
        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            frame = 0;
            Input.Reset();
            GL.drawn.Clear();
            Application.Reset();
        }

        public static void Frame()
        {
            frame++;
            GL.drawn.Clear();
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.started && behaviour.gameObject.activeSelf)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.started && behaviour.gameObject.activeSelf)
                {
                    Call(behaviour, "Update");
                }
            }
            // Coroutines of deactivated objects keep running here; Unity stops them when the
            // object is deactivated.
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutines.Contains(coroutine) && coroutine.resumeFrame <= frame)
                {
                    coroutine.Step();
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.gameObject.activeSelf && behaviour.GetComponent<Camera>() != null)
                {
                    Call(behaviour, "OnPostRender");
                }
            }
            Input.EndFrame();
        }

        internal static void Call(MonoBehaviour behaviour, string method)
        {
            behaviour.GetType().GetMethod(method, Flags, Type.EmptyTypes)?.Invoke(behaviour, null);
        }
    }
}
