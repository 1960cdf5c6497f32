/*
 * Small vector and angle helpers: horizontal distance that ignores y, removal of a velocity's
 * component along a surface normal, clamping an angle into a wrapping range, and a quaternion
 * sanity check.
 */
using UnityEngine;

public static class MathUtil
{
    public static float Vector3XZDistSqr(Vector3 a, Vector3 b)
    {
        float x = b.x - a.x;
        float z = b.z - a.z;

        return (x * x) + (z * z);
    }

    public static float Vector3XZDist(Vector3 a, Vector3 b)
    {
        return Mathf.Sqrt(MathUtil.Vector3XZDistSqr(a, b));
    }
    
    /// <summary>
    /// Subtracts the velocity's projection on normal, which should be unit length. Motion into the
    /// surface scales the removal up by overBounce, and motion away divides it. Example: velocity
    /// (0,-2,0), normal up, overBounce 1.5 gives backoff -3 and result (0,1,0), a bounce.
    /// </summary>
    public static Vector3 ClipVelocity(Vector3 velocity, Vector3 normal, float overBounce = 1.0f) {
        float backoff = Vector3.Dot(velocity, normal);

        if (backoff < 0) {
            backoff *= overBounce;
        }
        else {
            backoff /= overBounce;
        }

        Vector3 methodChange = normal * backoff;
        Vector3 returnMethod = velocity - methodChange;
        return returnMethod;
    }

    /// <summary>
    /// Lifts max by 360 until it is not below min, then moves a into [min, min+360). Anything still
    /// past max snaps to the nearer bound. Example: with min -30 and max 30, a=100 returns 30, and
    /// a=200 returns -30.
    /// </summary>
    public static float ClampAngleDeg(float a, float min, float max)
    {
        while (max < min)
        {
            max += 360.0f;
        }

        while (a > max)
        {
            a -= 360.0f;
        }

        while (a < min)
        {
            a += 360.0f;
        }

        if (a > max)
        {
            if (a - ((max + min) * 0.5f) < 180.0f)
            {
                return max;
            }
            else
            {
                return min;
            }
        }

        return a;
    }

    /// <summary>
    /// This only flags NaN or all-zero components, so some non-unit quaternions still pass.
    /// </summary>
    public static bool IsValid(this Quaternion quaternion)
    {
        // A NaN in any component makes the sum NaN. For example, the default (0,0,0,0) fails,
        // while identity (0,0,0,1) sums to 1 and passes.
        float sum = Mathf.Abs(quaternion.x) + Mathf.Abs(quaternion.y) + Mathf.Abs(quaternion.z) + Mathf.Abs(quaternion.w);

        var isNan = float.IsNaN(sum);        
        var isZero = Mathf.Abs(sum) <= 0.0f; 
        
        return !(isNan || isZero);
    }
}
