// Stands in for Unity (not Unity): the host that loads the scene and runs the frame loop, with the
// hooks that the example and the tests drive it by (Load, Run, Press, Release, Move).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Steps;
            public Action Call;
            public double Wake;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<BoxCollider> Colliders = new List<BoxCollider>();
        static readonly List<Routine> _routines = new List<Routine>();
        static readonly List<GameObject> _doomed = new List<GameObject>();
        static Action _scene;
        static bool _loading, _inFrame, _reload;
        static double _now;
        static float _move;

        internal static int Frames { get; private set; }

        /// <summary>
        /// Destroys what the last load built, builds the scene anew, then wakes every behaviour
        /// whose object is active in the hierarchy.
        /// </summary>
        public static void Load(Action scene)
        {
            _scene = scene;
            foreach (var obj in Objects)
            {
                obj._destroyed = true;
            }
            Objects.Clear();
            Behaviours.Clear();
            Colliders.Clear();
            _routines.Clear();
            _doomed.Clear();
            _loading = true;
            scene();
            _loading = false;
            foreach (var obj in Objects.ToArray())
            {
                if (obj.transform._parent == null)
                {
                    Awaken(obj);
                }
            }
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / Time.deltaTime); n > 0; n--)
            {
                Frame();
            }
        }

        public static void Press()
        {
            Input._held = true;
            Input._pressFrame = Frames + 1;
        }

        public static void Release()
        {
            Input._held = false;
        }

        /// <summary>
        /// The mouse moves dx pixels sideways in the next frame.
        /// </summary>
        public static void Move(float dx)
        {
            _move += dx;
        }

        internal static void Reload()
        {
            _reload = true;
            if (!_inFrame)
            {
                _reload = false;
                Load(_scene);
            }
        }

        internal static void Doom(GameObject obj)
        {
            _doomed.Add(obj);
        }

        /// <summary>
        /// Only Awake is sent on activation here. Unity also sends OnEnable, and OnDisable on
        /// deactivation, which nothing here sends.
        /// </summary>
        internal static void Awaken(GameObject obj)
        {
            if (_loading || !obj.activeInHierarchy)
            {
                return;
            }
            foreach (var component in obj._components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour._awoken)
                {
                    behaviour._awoken = true;
                    Send(behaviour, "Awake");
                }
            }
            foreach (var child in obj.transform._children.ToArray())
            {
                Awaken(child.gameObject);
            }
        }

        /// <summary>
        /// Calls the behaviour's method of that name, whatever its access, when it has one.
        /// </summary>
        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(behaviour, args.Length == 0 ? null : args);
        }

        internal static void Schedule(MonoBehaviour owner, IEnumerator steps, Action call, float delay)
        {
            var routine = new Routine { Owner = owner, Steps = steps, Call = call, Wake = _now + delay };
            _routines.Add(routine);
            if (steps != null)
            {
                Step(routine);
            }
        }

        static void Step(Routine routine)
        {
            if (routine.Call != null || !routine.Steps.MoveNext())
            {
                _routines.Remove(routine);
                routine.Call?.Invoke();
                return;
            }
            routine.Wake = _now + (routine.Steps.Current is WaitForSeconds wait ? wait._seconds : 0);
        }

        /// <summary>
        /// Start, FixedUpdate or Update on each enabled behaviour, awake and active in the
        /// hierarchy; Start only once, and the others only after it.
        /// </summary>
        static void SendAll(string message)
        {
            foreach (var behaviour in Behaviours.ToArray())
            {
                if (behaviour && behaviour._awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy && behaviour._started == (message != "Start"))
                {
                    behaviour._started = true;
                    Send(behaviour, message);
                }
            }
        }

        static void Frame()
        {
            _inFrame = true;
            Frames++;
            _now = Frames * (double)Time.deltaTime;
            Input._x += _move;
            _move = 0;
            SendAll("Start");
            // FixedUpdate runs exactly once per frame here, just before the physics step. Unity
            // runs it on its own fixed timestep, zero or more times per frame.
            SendAll("FixedUpdate");
            Physics.Step();
            SendAll("Update");
            foreach (var routine in _routines.ToArray())
            {
                // Routines here stop only when the owner's object is destroyed, while Unity also
                // stops an object's coroutines when the object is deactivated.
                if (!routine.Owner)
                {
                    _routines.Remove(routine);
                }
                else if (_now + 1e-4 >= routine.Wake)
                {
                    Step(routine);
                }
            }
            foreach (var obj in _doomed)
            {
                obj.transform.Attach(null);
                Destroyed(obj);
            }
            if (_doomed.Count > 0)
            {
                _doomed.Clear();
                Objects.RemoveAll(obj => obj._destroyed);
                Behaviours.RemoveAll(behaviour => !behaviour);
                Colliders.RemoveAll(box => !box);
            }
            _inFrame = false;
            if (_reload)
            {
                Reload();
            }
        }

        static void Destroyed(GameObject obj)
        {
            obj._destroyed = true;
            foreach (var child in obj.transform._children)
            {
                Destroyed(child.gameObject);
            }
        }
    }
}
