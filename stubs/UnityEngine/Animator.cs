// Stand-in for Unity's Animator and AnimatorStateInfo, written from the project's callers: Play sets
// the current state, floats and look-at settings are kept, and OnAnimatorIK(0) is sent each frame to
// the MonoBehaviours on an enabled Animator's object.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_name;
        public bool IsName(string name) => name == m_name;
    }

    public class Animator : Behaviour
    {
        private string m_state;
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

        /// <summary>Stand-in only: the last SetLookAtPosition.</summary>
        public Vector3 LookAtPosition { get; private set; }
        /// <summary>Stand-in only: the last SetLookAtWeight as (weight, body, head, eyes).</summary>
        public Vector4 LookAtWeights { get; private set; }

        public void Play(string stateName) => m_state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_name = m_state };
        public void SetFloat(string name, float value) => m_floats[name] = value;
        public float GetFloat(string name) => m_floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetLookAtPosition(Vector3 lookAtPosition) => LookAtPosition = lookAtPosition;
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight)
            => LookAtWeights = new Vector4(weight, bodyWeight, headWeight, eyesWeight);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterWithEngine()
        {
            StandInEngine.AfterLateUpdate += () =>
            {
                foreach (Animator animator in StandInEngine.AllGameObjects().SelectMany(g => g.GetComponents<Animator>()))
                {
                    if (!animator.isActiveAndEnabled) { continue; }
                    foreach (MonoBehaviour mb in animator.GetComponents<MonoBehaviour>())
                    {
                        if (mb.isActiveAndEnabled) { StandInEngine.SendMessageTo(mb, "OnAnimatorIK", 0); }
                    }
                }
            };
        }
    }
}
