/*
 * Awake binds to the array value named by m_dataPath. While that source is unregistered, it waits
 * on IDataSource.OnDataSourceAdded and retries at each registration. Each change of the bound
 * value makes every DataBinding and DataBindingArray on this object and below rebind, and
 * GetDataSourceForItem looks the array up afresh to return entry m_index.
 */
using System;
using UnityEngine;

/// <summary>
/// Gives the objects under it one entry of an array data value, read through "^" data paths. When the
/// array value changes, or its source is registered later, the bindings under it read their entry again.
/// </summary>
public class DataBindingArrayEntry : MonoBehaviour
{
	[Tooltip("The path to the array data source value (Source/Value)")]
	public string m_dataPath = "";

	[Tooltip("The index of the array entry the objects under this one read")]
	public int m_index = 0;

	private IDataValue m_sourceValue = null;

	protected void Awake()
	{
		this.UpdateDataBinding();
	}

	protected void OnDestroy()
	{
		this.UnregisterEvents();
	}

	private void UnregisterEvents()
	{
		IDataSource.OnDataSourceAdded -= this.OnDataSourceAdded;
		if (this.m_sourceValue != null)
		{
			this.m_sourceValue.ValueChanged -= this.SourceValueChanged;
			this.m_sourceValue = null;
		}
	}

	private void UpdateDataBinding()
	{
		// Unsubscribes first, so a rebind never leaves a second handler on either event.
		this.UnregisterEvents();
		// Only the first and last segments count: "A/B/C" reads value C of source A, and a path
		// without "/" never binds.
		string[] dataPath = m_dataPath.Split('/');
		IDataSource dataSource = dataPath.Length < 2 ? null : IDataSource.GetDataSource(dataPath[0]);
		if (dataSource == null)
		{
			// Fires for any source. Each registration reruns this method, and while the value is
			// still unbound it subscribes again.
			IDataSource.OnDataSourceAdded += this.OnDataSourceAdded;
			return;
		}
		this.m_sourceValue = dataSource.GetDataValue(dataPath[dataPath.Length - 1]);
		if (this.m_sourceValue != null)
		{
			this.m_sourceValue.ValueChanged += this.SourceValueChanged;
		}
	}

	private void OnDataSourceAdded(IDataSource dataSource)
	{
		this.UpdateDataBinding();
		if (this.m_sourceValue != null)
		{
			// Nothing else rebinds the children for a value already held when binding succeeds
			// late.
			this.SourceValueChanged(this.m_sourceValue.GetValue());
		}
	}

	private void SourceValueChanged(object newValue)
	{
		foreach (DataBinding binding in GetComponentsInChildren<DataBinding>(true))
		{
			binding.UpdateDataBinding();
		}
		foreach (DataBindingArray array in GetComponentsInChildren<DataBindingArray>(true))
		{
			array.UpdateDataBinding();
		}
	}

	public IDataSource GetDataSourceForItem(GameObject item)
	{
		string[] dataPath = m_dataPath.Split('/');
		IDataSource dataSource = dataPath.Length < 2 ? null : IDataSource.GetDataSource(dataPath[0]);
		Array sourceArray = dataSource?.GetDataValue(dataPath[dataPath.Length - 1])?.GetValue() as Array;
		// Out of range gives null: with 3 entries, m_index 3 or -1 does, and so does an entry that
		// is not an IDataSource.
		if (sourceArray == null || m_index < 0 || m_index >= sourceArray.Length)
		{
			return null;
		}
		return sourceArray.GetValue(m_index) as IDataSource;
	}
}
