using UnityEngine;

/// <summary>
/// Uses a NavMeshAgent only for pathfinding and desiredVelocity. The agent never moves or rotates
/// the transform.
/// </summary>
public class NavMeshController : MonoBehaviour
{
    public float stoppingDistance = 0.1f;
    private UnityEngine.AI.NavMeshAgent agent;
    public bool ShowNavMeshComponent = false;
    public PatrolPath patrolPath;
    public Vector3 Velocity => agent.desiredVelocity;
    private Vector3 targetPosition;
    private bool usingCustomTargetPosition = false;
    private int badWaypointsInARow = 0;

    /// <summary>
    /// Measured against the target after it was snapped to the navmesh, not the requested position.
    /// </summary>
    public bool AtDestination => Vector3.Distance(targetPosition, transform.position) <= stoppingDistance;
    /// <summary>
    /// False while heading for a custom target (alerted). Otherwise true with no patrol path at
    /// all, and true for a path of one waypoint once it is reached.
    /// </summary>
    public bool IsWaiting => !usingCustomTargetPosition && (!patrolPath || (patrolPath.TimeUntilFinishedWaiting > 0.0f || (patrolPath.Waypoints.Count <= 1 && AtDestination)));
    void Awake()
    {
        SetAgentProperties();
    }

    void LateUpdate()
    {
        // The character is moved elsewhere, so its position is fed back each frame for the agent
        // to path from where it really is.
        agent.nextPosition = transform.position;
    }

    public void GetPatrolPosition(bool nextPosition = false)
    {
        if (patrolPath == null || patrolPath.Waypoints.Count <= 0)
        {
            return;
        }

        PatrolPath.Waypoint waypoint;
        if (nextPosition)
        {
            waypoint = patrolPath.GetNextWaypoint();
        }
        else
        {
            waypoint = patrolPath.GetCurrentWaypoint();
        }

        SetTargetPosition(waypoint.Position, false);
    }

    public void SetTargetPosition(Vector3 pos, bool customPosition = true)
    {
        // Snaps the target to the navmesh within 1 unit. If nothing is found, a custom target is
        // dropped and the old one kept, while a waypoint is logged and the next waypoint tried,
        // until as many waypoints in a row as the path holds have failed.
        if (UnityEngine.AI.NavMesh.SamplePosition(pos, out var navMeshHit, 1.0f, UnityEngine.AI.NavMesh.AllAreas))
        {
            targetPosition = navMeshHit.position;
            usingCustomTargetPosition = customPosition;
            badWaypointsInARow = 0;
            agent.SetDestination(targetPosition);
        }
        else if (!customPosition)
        {
            Debug.LogError(string.Format("Bad waypoint placement at {0}", patrolPath.GetCurrentWaypoint()), patrolPath);
            if (++badWaypointsInARow < patrolPath.Waypoints.Count) GetPatrolPosition(true);
        }
    }

    public Vector3 GetRandomPosition()
    {
        // The random point is within 25 units of the world origin, not of this NPC. If no navmesh
        // lies within 5 units, the unsnapped point is returned.
        Vector3 pos = Random.insideUnitSphere * 25.0f;
        pos.y = 0.0f;
        if (UnityEngine.AI.NavMesh.SamplePosition(pos, out var navMeshHit, 5.0f, UnityEngine.AI.NavMesh.AllAreas))
        {
            return navMeshHit.position;
        }
        return pos;
    }

    void OnValidate()
    {
        SetAgentProperties();

        if (!patrolPath)
        {
            return;
        }

        for (int i = 0; i < patrolPath.Waypoints.Count; ++i)
        {
            var waypoint = patrolPath.Waypoints[i];
            if (!MathUtil.IsValid(waypoint.Rotation))
            {
                waypoint.Rotation = Quaternion.identity;
            }
            // Waypoint is a struct, so the modified copy must be written back into the list.
            patrolPath.Waypoints[i] = waypoint;
        }
    }

    private void SetAgentProperties()
    {
        if (!agent && !TryGetComponent(out agent))
        {
            agent = gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
        }
        agent.speed = 0.01f; // this gives the correct velocity for determining animation direction
        agent.acceleration = 0.0f;
        agent.angularSpeed = 0.0f;
        agent.stoppingDistance = stoppingDistance / 2.0f;
        // NPCController moves and rotates the transform, so the agent must do neither.
        agent.updatePosition = false;
        agent.updateRotation = false;
        agent.obstacleAvoidanceType = UnityEngine.AI.ObstacleAvoidanceType.NoObstacleAvoidance;
        agent.hideFlags = ShowNavMeshComponent ? HideFlags.None : HideFlags.HideInInspector;
    }

    void OnDrawGizmos()
    {
        UpdateGizmos(false);
    }

    void OnDrawGizmosSelected()
    {
        UpdateGizmos(true);
    }

    void UpdateGizmos(bool selected)
    {
        Gizmos.DrawSphere(targetPosition, 0.1f);

        if (agent)
        {
            Gizmos.color = selected ? Color.yellow : Color.grey;
            Vector3 s = new Vector3(0.1f, 0.1f, 0.1f);
            for (int i = 0; i < agent.path.corners.Length - 1; ++i)
            {
                Gizmos.DrawCube(agent.path.corners[i], s);
            }
        }
    }
}
