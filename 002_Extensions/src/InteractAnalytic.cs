using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Sends an analytics event each time the player interacts with this object.
/// </summary>
public class InteractAnalytic : MonoBehaviour
{
    public void OnInteracted()
    {
        AnalyticsEvent.Custom("interact", new Dictionary<string, object> { { "object", name } });
    }
}
