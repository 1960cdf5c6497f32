// Stand-in for Unity's user reporting script, written from its caller PlayerController: opening and
// cancelling a report are only counted (stand-in-only counters); nothing is sent.
using UnityEngine;

public class UserReportingScript : MonoBehaviour
{
    /// <summary>Stand-in only: how many reports were opened and cancelled.</summary>
    public int CreatedReports { get; private set; }
    public int CancelledReports { get; private set; }

    public void CreateUserReport() => CreatedReports++;

    public void CancelUserReport() => CancelledReports++;
}
