/*
 * Runs a list of callbacks one after another inside a single coroutine. Each step waits on the
 * yield instruction its callback returns.
 */
using System.Collections;

using UnityEngine;

namespace Trigger.Dalradex {

    public class CoroutineService : Service<CoroutineService> {

        public delegate IEnumerator EnumeratorAction();
        public delegate YieldInstruction YieldAction();

        protected override void InitService() { }

        public void RunActionSequence(params YieldAction[] actions) {
            StartCoroutine(Co_RunActionSequence(actions));
        }

        public IEnumerator Co_RunActionSequence(params YieldAction[] actions) {
            foreach(var action in actions) {
                if(action != null) {
                    // A callback is only invoked once the previous step's instruction has
                    // finished. A null entry waits one frame.
                    yield return action();
                } else {
                    yield return null;
                }
            }
        }
    }
}
