// Stand-in for Unity's NavMesh, NavMeshAgent, NavMeshHit, NavMeshPath, ObstacleAvoidanceType (and the
// HideFlags the agent is given), written from the project's callers, for flat open ground at y = 0:
// the agent keeps its settings, and its desired velocity and path lead straight to its destination.
namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInInspector = 2 }
}

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { NoObstacleAvoidance, HighQualityObstacleAvoidance }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            bool found = Mathf.Abs(sourcePosition.y) <= maxDistance;
            hit = found ? new NavMeshHit { position = new Vector3(sourcePosition.x, 0f, sourcePosition.z) } : default;
            return found;
        }
    }

    /// <summary>
    /// This agent never moves its object, whatever updatePosition says, unlike Unity's agent. Its
    /// nextPosition is only what callers set, and desiredVelocity is full speed at once, ignoring
    /// acceleration.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        private bool m_hasDestination;
        private Vector3 m_destination;

        public float speed { get; set; } = 3.5f;
        public float acceleration { get; set; } = 8f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public HideFlags hideFlags { get; set; }
        public Vector3 nextPosition { get; set; }

        public Vector3 destination { get => m_destination; set => SetDestination(value); }

        public bool SetDestination(Vector3 target)
        {
            m_destination = target;
            m_hasDestination = true;
            return true;
        }

        public Vector3 desiredVelocity
        {
            get
            {
                Vector3 toTarget = m_destination - transform.position;
                return m_hasDestination && toTarget.magnitude > stoppingDistance ? toTarget.normalized * speed : Vector3.zero;
            }
        }

        public NavMeshPath path
            => new NavMeshPath { corners = m_hasDestination ? new[] { transform.position, m_destination } : new Vector3[0] };
    }
}
