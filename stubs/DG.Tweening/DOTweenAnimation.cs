// Stand-in for DOTween Pro's DOTweenAnimation, written from its caller SecurityCamera: a local rotation
// tween from the rotation it starts at to endValueV3 (Euler angles) over duration, linear, played on Start
// when autoPlay is set, advanced in Update while playing and held while paused; loops -1 is endless.
namespace DG.Tweening
{
    public enum LoopType { Restart, Yoyo }

    public class DOTweenAnimation : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Vector3 endValueV3;
        public float duration = 1f;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool autoPlay = true;

        private bool m_playing;
        private bool m_created;
        private float m_elapsed;
        private UnityEngine.Quaternion m_from;

        private void Start()
        {
            if (autoPlay) { DOPlay(); }
        }

        public void DOPlay() => m_playing = true;

        public void DOPause() => m_playing = false;

        private void Update()
        {
            if (!m_playing) { return; }
            if (!m_created)
            {
                m_created = true;
                m_from = transform.localRotation;
            }
            m_elapsed += UnityEngine.Time.deltaTime;
            int cycle = duration > 0f ? (int)(m_elapsed / duration) : int.MaxValue;
            float t = duration > 0f ? m_elapsed / duration - cycle : 1f;
            if (loops >= 0 && cycle >= UnityEngine.Mathf.Max(1, loops))
            {
                m_playing = false;
                cycle = UnityEngine.Mathf.Max(1, loops) - 1;
                t = 1f;
            }
            if (loopType == LoopType.Yoyo && cycle % 2 == 1) { t = 1f - t; }
            transform.localRotation = UnityEngine.Quaternion.Slerp(m_from, UnityEngine.Quaternion.Euler(endValueV3), t);
        }
    }
}
