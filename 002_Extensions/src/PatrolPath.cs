/*
 * Holds an ordered list of waypoints and a cursor into it, plus a wait timer that holds the cursor
 * at waypoints that have a WaitTime. Each GetNextWaypoint call either starts the wait, returns the
 * same waypoint while the wait runs, or advances the cursor, wrapping from the last waypoint to
 * the first.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatrolPath : MonoBehaviour
{
    [Tooltip("First and Last waypoint points join, creating a circuit")]
    public bool JoinWaypointEnds = true;
    public List<Waypoint> Waypoints = new List<Waypoint>();
    public int CurrentWaypoint { get; private set; } = 0;

    /// <summary>
    /// Absolute Time.time at which the current wait ends, or -1 when no wait is running.
    /// </summary>
    public float TimeUntilFinishedWaiting { get; private set; } = -1.0f;

    [System.Serializable]
    public struct Waypoint
    {
        public Vector3 Position;
        public Quaternion Rotation;
        [Tooltip("How long to wait at this position before moving to the next")]
        public float WaitTime;
        [Tooltip("What animation to play at this position")]
        public string AnimationName;
        [Tooltip("Maximum number of variants for animation (eg/ 4 will include Chat_0, Chat_1, Chat_2, Chat_3, etc.)\n0 if only single animation")]
        public int AnimationRandomNumber;
    }

    public Waypoint GetCurrentWaypoint()
    {
        return Waypoints[CurrentWaypoint];
    }

    public Waypoint GetNextWaypoint()
    {
        // With WaitTime 3 at time 10, the wait ends at 13. Calls before 13 return this waypoint,
        // and the first call after that clears the timer and moves on.
        if (TimeUntilFinishedWaiting < 0.0f && Waypoints[CurrentWaypoint].WaitTime > 0.0f)
        {
            TimeUntilFinishedWaiting = Time.time + Waypoints[CurrentWaypoint].WaitTime;
            return GetCurrentWaypoint();
        }
        else if (TimeUntilFinishedWaiting > 0.0f && TimeUntilFinishedWaiting > Time.time)
        {
            return GetCurrentWaypoint();
        }
        else
        {
            TimeUntilFinishedWaiting = -1.0f;
        }

        CurrentWaypoint = (CurrentWaypoint + 1) % Waypoints.Count;
        return GetCurrentWaypoint();
    }
}
