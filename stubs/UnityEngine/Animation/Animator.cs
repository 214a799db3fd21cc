// Stand-in for the engine's Animator: keeps parameters and, per layer, a current state whose time runs over its clip's length, sending the clip's events and telling state machine behaviours.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        class State
        {
            internal string path;
            internal AnimationClip clip;
            internal float length;
            internal float time;
        }

        // Parameters and states, kept apart so that a copy made by Instantiate starts afresh, as the engine's does.
        class Run
        {
            internal Animator owner;
            internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
            internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
            internal readonly Dictionary<string, int> ints = new Dictionary<string, int>();
            internal readonly Dictionary<int, State> layers = new Dictionary<int, State>();
        }

        Run run;
        readonly Dictionary<string, List<StateMachineBehaviour>> behaviours = new Dictionary<string, List<StateMachineBehaviour>>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        Run R { get { if (run == null || run.owner != this) run = new Run { owner = this }; return run; } }

        // ---- parameters (a trigger is a bool that stays set until ResetTrigger) ----

        public bool GetBool(string name) { return R.bools.TryGetValue(name, out bool v) && v; }
        public void SetBool(string name, bool value) { R.bools[name] = value; }
        public void SetTrigger(string name) { R.bools[name] = true; }
        public void ResetTrigger(string name) { R.bools[name] = false; }
        public float GetFloat(string name) { return R.floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetFloat(string name, float value) { R.floats[name] = value; }
        public int GetInteger(string name) { return R.ints.TryGetValue(name, out int v) ? v : 0; }
        public void SetInteger(string name, int value) { R.ints[name] = value; }

        // ---- states ----

        /// <summary>Holds a behaviour on a state, or on a sub-state machine: "Machine" holds for every state played as "Machine.State".</summary>
        public void AddBehaviour(string stateName, StateMachineBehaviour behaviour)
        {
            if (!behaviours.TryGetValue(stateName, out List<StateMachineBehaviour> list)) behaviours[stateName] = list = new List<StateMachineBehaviour>();
            list.Add(behaviour);
        }

        /// <summary>Enters the state from its start, or leaves it running when it is already the current one.</summary>
        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (layer < 0) layer = 0;
            R.layers.TryGetValue(layer, out State from);
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (from != null && from.path == stateName) return;
                normalizedTime = 0f;
            }
            string shortName = ShortName(stateName);
            AnimationClip clip = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips.FirstOrDefault(c => c != null && c.name == shortName) : null;
            var to = new State { path = stateName, clip = clip, length = clip != null ? clip.length : 1f };
            to.time = normalizedTime * to.length;
            R.layers[layer] = to;
            Tell(from, to, layer);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return R.layers.TryGetValue(layerIndex, out State s) ? Info(s) : default(AnimatorStateInfo);
        }

        /// <summary>There are no transitions: Play moves at once.</summary>
        public bool IsInTransition(int layerIndex) { return false; }

        void Update()
        {
            foreach (var pair in R.layers.ToArray())
            {
                State s = pair.Value;
                float from = s.time;
                s.time += Time.deltaTime * speed;
                if (s.clip == null) continue;
                foreach (AnimationEvent e in s.clip.events.OrderBy(e => e.time))
                {
                    if (e.time < from || e.time >= s.time) continue;
                    Fire(e, s.clip);
                    if (destroyed || !R.layers.TryGetValue(pair.Key, out State now) || now != s) break;
                }
            }
        }

        /// <summary>Sends the event's function, with the parameter its method takes, to the scripts on this object.</summary>
        void Fire(AnimationEvent e, AnimationClip clip)
        {
            bool received = false;
            foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = Engine.FindMethod(script.GetType(), e.functionName);
                if (m == null) continue;
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                Type t = ps.Length == 1 ? ps[0].ParameterType : null;
                object arg = t == typeof(string) ? e.stringParameter : t == typeof(float) ? e.floatParameter : t == typeof(int) ? e.intParameter : t == typeof(AnimationEvent) ? e : (object)null;
                Engine.SendMessageTo(script, e.functionName, arg);
            }
            if (!received) Debug.LogError("'" + name + "' AnimationEvent '" + e.functionName + "' on animation '" + clip.name + "' has no receiver! Are you missing a component?");
        }

        /// <summary>Leaving one state for another: the behaviours of the machines left, then of the machines entered, then of the new state (and its machines).</summary>
        void Tell(State from, State to, int layer)
        {
            string[] left = Machines(from?.path), entered = Machines(to.path);
            foreach (string m in Enumerable.Reverse(left).Except(entered))
                foreach (StateMachineBehaviour b in Held(m)) b.OnStateMachineExit(this, Hash(m));
            foreach (string m in entered.Except(left))
                foreach (StateMachineBehaviour b in Held(m)) b.OnStateMachineEnter(this, Hash(m));
            foreach (StateMachineBehaviour b in BehavioursOf(to.path)) b.OnStateEnter(this, Info(to), layer);
        }

        static AnimatorStateInfo Info(State s) { return new AnimatorStateInfo(s.path, s.length > 0f ? s.time / s.length : 1f, s.length); }

        /// <summary>The sub-state machines a state path lies in, outermost first: "A.B.C" lies in "A" and "A.B".</summary>
        static string[] Machines(string path)
        {
            if (path == null) return new string[0];
            var list = new List<string>();
            for (int i = path.IndexOf('.'); i >= 0; i = path.IndexOf('.', i + 1)) list.Add(path.Substring(0, i));
            return list.ToArray();
        }

        IEnumerable<StateMachineBehaviour> BehavioursOf(string path) { return Machines(path).Append(path).SelectMany(Held).ToArray(); }

        IEnumerable<StateMachineBehaviour> Held(string name) { return behaviours.TryGetValue(name, out List<StateMachineBehaviour> list) ? list.ToArray() : new StateMachineBehaviour[0]; }

        internal static string ShortName(string path) { return path.Substring(path.LastIndexOf('.') + 1); }

        static int Hash(string s)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in s) h = (h ^ c) * 16777619;
                return h;
            }
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string path;

        internal AnimatorStateInfo(string path, float normalizedTime, float length)
        {
            this.path = path;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        /// <summary>Seconds into the state over its length; past 1 once the clip has played through.</summary>
        public float normalizedTime { get; }
        public float length { get; }

        /// <summary>Matches the state's short name, its path, or its path under a layer name ("Base Layer.Open").</summary>
        public bool IsName(string name)
        {
            return path != null && name != null && (name == path || name == Animator.ShortName(path) || name.EndsWith("." + path));
        }
    }
}
