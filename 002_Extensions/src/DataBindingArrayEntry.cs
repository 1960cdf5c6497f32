using System;
using UnityEngine;

/// <summary>
/// Gives the objects under it one entry of an array data value, read through "^" data paths.
/// </summary>
public class DataBindingArrayEntry : MonoBehaviour
{
	[Tooltip("The path to the array data source value (Source/Value)")]
	public string m_dataPath = "";

	[Tooltip("The index of the array entry the objects under this one read")]
	public int m_index = 0;

	public IDataSource GetDataSourceForItem(GameObject item)
	{
		string[] dataPath = m_dataPath.Split('/');
		IDataSource dataSource = dataPath.Length < 2 ? null : IDataSource.GetDataSource(dataPath[0]);
		Array sourceArray = dataSource?.GetDataValue(dataPath[dataPath.Length - 1])?.GetValue() as Array;
		if (sourceArray == null || m_index < 0 || m_index >= sourceArray.Length)
		{
			return null;
		}
		return sourceArray.GetValue(m_index) as IDataSource;
	}
}
