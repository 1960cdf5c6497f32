/*
 * Attribute marking a string field as an array index source; DataBindingArray treats s_noneString
 * as unset.
 */
using UnityEngine.UI;

public class ArrayIndexSourceAttribute : UnityEngine.PropertyAttribute
{
	public static string s_noneString = "<none>";
}
