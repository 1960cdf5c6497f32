using UnityEngine;

/// <summary>
/// Returns this transform to its starting local offset each frame. If geometry lies between the
/// parent and that offset, it stops WallBackoff off the surface instead.
/// </summary>
public class RaycastControlLocalPosition : MonoBehaviour
{
    [SerializeField] private float WallBackoff = 0.25f;

    private Vector3 m_target;

    private void Awake()
    {
        m_target = transform.localPosition;
    }

    private void LateUpdate()
    {
        Vector3 worldPos = transform.parent.TransformPoint(m_target);
        if (Physics.Linecast(transform.parent.position, worldPos, out RaycastHit hit, ~0, QueryTriggerInteraction.Ignore))
        {
            transform.position = hit.point + hit.normal * WallBackoff;
        }
        else
        {
            transform.localPosition = m_target;
        }
    }

    private void OnDrawGizmos()
    {
        GizmoUtils.DrawLine(transform.parent.position, transform.parent.TransformPoint(m_target), Color.red);
    }
}
