/*
 * Placed on array item prefabs; it holds the array path and an optional subtype, and its virtual
 * SetIndex, empty here, receives the element index.
 */
using UnityEngine;

public class DataBindingArrayChild : MonoBehaviour
{
	[Tooltip("The path to the array data source value that will be used to create instances of this.")]
	public string m_dataPath = "";

	public string m_dataSubType = "";

	public bool SupportsSubType()
	{
		return !string.IsNullOrEmpty(m_dataSubType);
	}

	public virtual void SetIndex(int index)
	{
	}
}
