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
            return s == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = new AnimationClip { name = s } } };
        }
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

    public class RuntimeAnimatorController : Object { }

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
