/*
 * Spins the object each frame by adding a per-second Euler rate, scaled by SpeedScale, to its
 * local rotation.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    public float SpeedScale { get; set; }
    
    [SerializeField] Vector3 Speed;

    private void Awake()
    {
        // Awake resets SpeedScale to 1, so a value set by another script before Awake is
        // overwritten.
        SpeedScale = 1f;
    }

    // Update is called once per frame
    void Update()
    {
        var rotation = transform.localRotation.eulerAngles;
        rotation += Speed * SpeedScale * Time.deltaTime;
        transform.localRotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z);
    }
}
