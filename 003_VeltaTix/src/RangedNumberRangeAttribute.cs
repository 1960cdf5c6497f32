/*
 * A Unity PropertyAttribute that carries float min and max bounds; the constructor replaces their
 * 0 and 1 defaults.
 */
using UnityEngine;

namespace VeltaTix
{
    public class RangedNumberRangeAttribute : PropertyAttribute
    {
        public float min = 0;
        public float max = 1;

        public RangedNumberRangeAttribute(float min, float max)
        {
          this.min = min;
          this.max = max;
        }
    }
}
