// Stand-in for UnityEngine.Animator (Unity engine): keeps its parameters and the state last played;
// no clips run.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<int, string> states = new Dictionary<int, string>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool isInitialized { get { return isActiveAndEnabled; } }
        public void Stop() { states.Clear(); }
        public int GetLayerIndex(string layerName) { return layerNames.IndexOf(layerName); }
        /// <summary>Stand-in only: the controller's layer names, set by the scene's builder.</summary>
        public List<string> layerNames = new List<string> { "Base Layer" };
        /// <summary>Stand-in only: the controller's state machine behaviours, set by the scene's builder. A change of
        /// state on a layer sends them OnStateExit for the old state, then OnStateEnter for the new one.</summary>
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        /// <summary>Stand-in only: the controller's transitions, set by the scene's builder: on the layer, from the
        /// state, the trigger moves to the next state (and is used up).</summary>
        public List<(int layer, string from, string trigger, string to)> transitions = new List<(int, string, string, string)>();
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            string s; states.TryGetValue(layerIndex, out s);
            AnimationClip clip = s == null || runtimeAnimatorController == null ? null : runtimeAnimatorController.Clip(layerIndex, s);
            return s == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip ?? new AnimationClip { name = s } } };
        }
        /// <summary>A trigger takes the builder's transitions from the layer's state, and also moves its layer into
        /// the controller's state of that name, if it has one.</summary>
        public void SetTrigger(string name)
        {
            parameters[name] = true;
            foreach (var t in transitions.ToArray())
            {
                string s; states.TryGetValue(t.layer, out s);
                if (t.trigger != name || t.from != s || !GetBool(name)) continue;
                parameters[name] = false;
                Play(t.to, t.layer);
            }
            int layer = runtimeAnimatorController == null ? -1 : runtimeAnimatorController.LayerOf(name);
            if (layer >= 0) states[layer] = name;
        }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public void Play(string stateName) { Play(stateName, 0); }
        public void Play(string stateName, int layer)
        {
            layer = layer < 0 ? 0 : layer;
            string old; states.TryGetValue(layer, out old);
            states[layer] = stateName;
            if (old == stateName) return;
            foreach (StateMachineBehaviour b in behaviours.ToArray())
                if (old != null) b.OnStateExit(this, new AnimatorStateInfo(old), layer);
            foreach (StateMachineBehaviour b in behaviours.ToArray())
                b.OnStateEnter(this, new AnimatorStateInfo(stateName), layer);
        }
        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName, layer); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string s; states.TryGetValue(layerIndex, out s);
            return new AnimatorStateInfo(s);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;
        internal AnimatorStateInfo(string stateName) { this.stateName = stateName; }
        public bool IsName(string name) { return stateName != null && (stateName == name || stateName.EndsWith("." + name)); }
        public float normalizedTime { get { return 0f; } }
    }

    /// <summary>Holds the states (each with its clip, on a layer) that a scene's builder gives it.</summary>
    public class RuntimeAnimatorController : Object
    {
        readonly List<KeyValuePair<int, AnimationClip>> states = new List<KeyValuePair<int, AnimationClip>>();
        /// <summary>Stand-in only, for a scene's builder: a state named after its clip, on that layer, entered by
        /// the trigger of its name.</summary>
        public void AddState(int layer, AnimationClip clip) { states.Add(new KeyValuePair<int, AnimationClip>(layer, clip)); }
        internal int LayerOf(string state) { int i = states.FindIndex(s => s.Value.name == state); return i < 0 ? -1 : states[i].Key; }
        internal AnimationClip Clip(int layer, string state) { return states.Find(s => s.Key == layer && s.Value.name == state).Value; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
