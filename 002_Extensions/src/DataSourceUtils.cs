using UnityEngine;

public static class DataSourceUtils
{
	public enum Operator
	{
		EqualTo,
		NotEqualTo,
		LessThan,
		LessThanOrEqualTo,
		GreaterThan,
		GreaterThanOrEqualTo
	}

	/// <summary>
	/// No translation tables exist, so the format comes back unchanged.
	/// </summary>
	public static string GetTranslationIfAvailable(string format)
	{
		return format;
	}

	/// <summary>
	/// The nearest DataBindingArray or DataBindingArrayEntry from the transform upward.
	/// </summary>
	public static void GetFirstComponentOfAnyInParent(Transform transform, out DataBindingArray array, out DataBindingArrayEntry entry)
	{
		array = null;
		entry = null;
		for (Transform t = transform; t != null && array == null && entry == null; t = t.parent)
		{
			array = t.GetComponent<DataBindingArray>();
			entry = t.GetComponent<DataBindingArrayEntry>();
		}
	}
}
