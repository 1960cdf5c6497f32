/*
 * Clears the missions data source's unseen flag whenever this component becomes enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClearUnseenMissions : MonoBehaviour
{
    private void OnEnable()
    {
        DataSource<MissionsDataSource>.Instance.HasUnseenMissions.SetValue(false);
    }
}
