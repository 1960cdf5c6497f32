/*
 * Builds one child per element of an array data value by instantiating prefabs under this
 * GameObject and telling each child which element it shows. The array path is
 * m_itemPrefab.m_dataPath: two segments name a global source and value, while more segments take
 * the source from an enclosing array or entry. UpdateDataBinding rebinds, and SourceValueChanged
 * destroys old children and sizes m_instantiatedObjects. Update then creates the children in
 * batches across frames and fires m_onChildrenInstantiated once all of them exist. An optional
 * index source selects and orders elements, prefab overrides pick a prefab per element runtime
 * type, and nested bindings call GetDataSourceForItem to learn their element.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DataBindingArray : MonoBehaviour
{
	[Tooltip("The prefab to use for each child created. Also defines the data source value (array) to create the children from.")]
	public DataBindingArrayChild m_itemPrefab;

	[Tooltip("The prefab overrides to use for each sub-type of the DataSource type pointed to by Item Prefab")]
	public List<DataBindingArrayChild> m_prefabOverrides = new List<DataBindingArrayChild>();

	[Tooltip("Point to another array DataValue to source the index for child elements")]
	[ArrayIndexSource]
	public string m_indexSource;

	/// <summary>
	/// Parallel to m_prefabOverrides: entry i is the type full name that selects override i,
	/// compared with GetType().FullName of each element.
	/// </summary>
	[SerializeField]
	private List<string> m_prefabTypes = new List<string>();

	public bool m_reverseOrder = false;

	[Tooltip("Caps the number of items instantiated to this number. 0 or below to have them all")]
	public int m_maxItems = 0;

	[Tooltip("Adds numbers to the end of each child instantiated. Useful for targeting children through animation")]
	public bool m_numberChildren = false;

	[Tooltip("Force a single child using the data at the specified index to be used instead of the entire array (< 0 means use the entire array)")]
	public int m_childIndexOverride = -1;

	/// <summary>
	/// Update compares against this every frame, so changing m_childIndexOverride at runtime
	/// triggers a full rebind.
	/// </summary>
	private int m_childIndexOverridePrevious = -1;

	[Tooltip("The maximum number of children to instantiate every frame. This can be used to stagger loading and improve performance (< 0 means all will be instantiated immediately)")]
	public int m_childrenToInstantiateEachFrame = -1;

	[Tooltip("Frames to wait before instantiated the next group of children")]
	public int m_frameWaitBeforeNextInstantiation = 1;

	public UnityEvent m_onChildrenInstantiated;

	private IDataValue m_sourceValue = null;

	private IDataValue m_indexSourceValue = null;

	/// <summary>
	/// Null until a source value arrives; its length is the target child count, and Update fills
	/// the slots in order.
	/// </summary>
	private DataBindingArrayChild[] m_instantiatedObjects = null;

	/// <summary>
	/// Allocated only when overrides exist; holds the subtype each slot was created with, so type
	/// changes can be detected.
	/// </summary>
	private string[] m_cachedSubTypes = null;

	private bool m_isAwake = false;

	private bool m_needsToInstantiate = false;

	private int m_framesToWaitForInstantiation = 0;

	/// <summary>
	/// Next slot to fill; equals the array length once every child exists.
	/// </summary>
	private int m_numObjectsInstantiated = 0;

	protected void Awake()
	{
		this.m_isAwake = true;

		this.UpdateDataBinding();
	}

	protected void OnDestroy()
	{
		this.UnregisterEvents();
		this.DestroyInstantiatedObjects();
	}

	/// <summary>
	/// Order per frame: the override change check first, then batched instantiation, then the
	/// subtype check, which runs only after instantiation has finished.
	/// </summary>
	protected void Update()
	{
		if (m_childIndexOverridePrevious != m_childIndexOverride)
		{
			m_childIndexOverridePrevious = m_childIndexOverride;
			UpdateDataBinding();
		}

		if (m_needsToInstantiate && m_instantiatedObjects != null)
		{
			// Completion is seen at the top of a frame after the last batch, so the event fires
			// one frame later at the earliest. An empty array fires it on the first Update.
			if (m_numObjectsInstantiated == m_instantiatedObjects.Length)
			{
				m_needsToInstantiate = false;

				UnityEvent onChildrenInstantiated = this.m_onChildrenInstantiated;
				onChildrenInstantiated.Invoke();
			}

			if (m_framesToWaitForInstantiation > 0)
			{
				--m_framesToWaitForInstantiation;
				return;
			}

			int objectIndex = m_numObjectsInstantiated;

			// Example with 10 children, 3 per frame and a wait of 1: frame 1 makes 0 to 2, frame 2
			// only counts the wait down, frame 3 makes 3 to 5, and so on. A negative batch size
			// makes all of them at once.
			int maxObjectIndex = Mathf.Min(m_instantiatedObjects.Length,
					m_childrenToInstantiateEachFrame < 0 ? m_instantiatedObjects.Length : objectIndex + m_childrenToInstantiateEachFrame);
			for (; objectIndex < maxObjectIndex; ++objectIndex)
			{
				InstantiateObject(objectIndex);
				++m_numObjectsInstantiated;
			}

			m_framesToWaitForInstantiation = m_frameWaitBeforeNextInstantiation;
		}

		if (m_prefabOverrides.Count > 0 && m_instantiatedObjects != null && !m_needsToInstantiate)
		{
			UpdateChangedTypes();
		}
	}

	/// <summary>
	/// Rebuilds every child, but only when some element's type now maps to a different prefab; type
	/// changes that map to the same prefab are ignored.
	/// </summary>
	private void UpdateChangedTypes()
	{
		bool updateRequired = false;
		for (int objectIndex = 0; objectIndex < m_instantiatedObjects.Length; ++objectIndex)
		{
			int sourceIndex = GetEntryIndex(objectIndex);
			string currentSubType = GetSubTypeAtIndex(sourceIndex);
			string cachedSubType = m_cachedSubTypes[objectIndex];
			if (cachedSubType != currentSubType && GetPrefabForSubType(cachedSubType) != GetPrefabForSubType(currentSubType))
			{
				updateRequired = true;
				break;
			}
		}

		if (updateRequired)
			UpdateDataBinding();
	}

	protected void UnregisterEvents()
	{
		IDataSource.OnDataSourceAdded -= new IDataSource.DataSourceCallback(this.OnDataSourceAdded);
		if (this.m_sourceValue != null)
		{
			this.m_sourceValue.ValueChanged -= this.SourceValueChanged;
			this.m_sourceValue = null;
		}
		if (this.m_indexSourceValue != null)
		{
			this.m_indexSourceValue.ValueChanged -= this.IndexSourceValueChanged;
			this.m_indexSourceValue = null;
		}
	}

	/// <summary>
	/// Skips slots that are still null because they have not been instantiated yet.
	/// </summary>
	protected void DestroyInstantiatedObjects()
	{
		if (this.m_instantiatedObjects != null)
		{
			for (int instantiatedObjectIndex = 0; instantiatedObjectIndex < this.m_instantiatedObjects.Length; ++instantiatedObjectIndex)
			{
				if (this.m_instantiatedObjects[instantiatedObjectIndex] != null)
				{
					UnityEngine.Object.Destroy(this.m_instantiatedObjects[instantiatedObjectIndex].gameObject);
				}
			}
			this.m_instantiatedObjects = null;
		}
	}

	/// <summary>
	/// An index change rebuilds from the main array's current value.
	/// </summary>
	private void IndexSourceValueChanged(object newValue)
	{
		if (m_sourceValue != null)
			this.SourceValueChanged(this.m_sourceValue.GetValue());
	}

	/// <summary>
	/// Every change destroys all children; this method only sizes the slot array, and Update does
	/// the instantiating. A null value leaves no children. The count is the index array's length
	/// when present, else the source length, then 1 under an override, else capped by m_maxItems: 8
	/// elements with a cap of 5 give 5 slots.
	/// </summary>
	private void SourceValueChanged(object newValue)
	{
		this.DestroyInstantiatedObjects();

		if (m_itemPrefab == null || this.m_sourceValue == null || newValue == null)
			return;

		Array sourceArray = (Array)newValue;
		Array indexValueArray = (Array)((m_indexSourceValue != null) ? m_indexSourceValue.GetValue() : null);
		int objectCount = m_indexSourceValue != null && indexValueArray != null ? indexValueArray.Length : sourceArray.Length;
		if (m_childIndexOverride >= 0)
		{
			objectCount = 1;
		}
		else if (m_maxItems > 0 && m_maxItems < objectCount)
		{
			objectCount = m_maxItems;
		}

		m_instantiatedObjects = new DataBindingArrayChild[objectCount];
		if (m_prefabOverrides.Count > 0)
		{
			m_cachedSubTypes = new string[m_instantiatedObjects.Length];
		}

		m_needsToInstantiate = true;
		m_numObjectsInstantiated = 0;
	}

	// The entry that slot objectIndex shows, as GetDataSourceForItem reads it: the override index, or
	// the slot after reverse order and index-source mapping.
	private int GetEntryIndex(int objectIndex)
	{
		// Example with 4 slots, reverse order and no index source: slot 0 shows entry 3.
		return m_childIndexOverride >= 0 ? m_childIndexOverride : GetIndexFromSource(m_reverseOrder ? m_instantiatedObjects.Length - 1 - objectIndex : objectIndex);
	}

	/// <summary>
	/// Each index-source element must be an IndexDataSource; its Index value is the source entry to
	/// use.
	/// </summary>
	private int GetIndexFromSource(int originalIndex)
	{
		if (m_indexSourceValue == null) return originalIndex;
		return (((Array)m_indexSourceValue.GetValue()).GetValue(originalIndex) as IndexDataSource).Index.GetTypedValue();
	}

	/// <summary>
	/// Returns null for a missing array, an out-of-range index or a null element.
	/// </summary>
	private string GetSubTypeAtIndex(int index)
	{
		if (m_sourceValue == null)
			return null;
		Array sourceArray = (Array)m_sourceValue.GetValue();
		if (sourceArray == null || index < 0 || index >= sourceArray.Length)
			return null;
		var childValue = sourceArray.GetValue(index);
		return childValue == null ? null : childValue.GetType().FullName;
	}

	/// <summary>
	/// Types with no override fall back to m_itemPrefab; this relies on index i in both lists
	/// describing the same pairing.
	/// </summary>
	private DataBindingArrayChild GetPrefabForSubType(string subType)
	{
		int typeIndex = m_prefabTypes.IndexOf(subType);
		if (typeIndex != -1)
			return m_prefabOverrides[typeIndex];

		return m_itemPrefab;
	}

	/// <summary>
	/// Tears everything down and caches the index source before the main value, so the first
	/// SourceValueChanged already sees it. The longer path form reads this.transform.parent, so it
	/// requires a parent.
	/// </summary>
	public void UpdateDataBinding()
	{
		if (!this.m_isAwake)
		{
			return;
		}

		this.UnregisterEvents();
		this.DestroyInstantiatedObjects();
		CacheIndexSourceValue();
		if (this.m_itemPrefab == null)
		{
			return;
		}

		string[] dataPath = this.m_itemPrefab.m_dataPath.Split('/');
		if (dataPath.Length < 2)
		{
			return;
		}

		IDataSource dataSource = null;

		if (dataPath.Length > 2)
		{
			DataBindingArray parentDatabindingArray = null;
			DataBindingArrayEntry parentDatabindingEntry = null;
			DataSourceUtils.GetFirstComponentOfAnyInParent(this.transform.parent.transform, out parentDatabindingArray, out parentDatabindingEntry);

			dataSource = (parentDatabindingArray != null ?
							parentDatabindingArray.GetDataSourceForItem(this.gameObject) :
							((parentDatabindingEntry != null) ? parentDatabindingEntry.GetDataSourceForItem(this.gameObject) : null));

			if (dataSource == null)
			{
				return;
			}
		}
		else
		{
			dataSource = IDataSource.GetDataSource(dataPath[0]);
			if (dataSource == null)
			{
				IDataSource.OnDataSourceAdded -= new IDataSource.DataSourceCallback(this.OnDataSourceAdded);
				IDataSource.OnDataSourceAdded += new IDataSource.DataSourceCallback(this.OnDataSourceAdded);
				return;
			}
		}

		// In both path forms, the last segment names the value.
		IDataValue dataValue = dataSource.GetDataValue(dataPath[dataPath.Length - 1]);
		if (dataValue == null)
		{
			return;
		}

		this.m_sourceValue = dataValue;
		this.m_sourceValue.ValueChanged += new IDataValue.ValueChangedDelegate(this.SourceValueChanged);
		this.SourceValueChanged(this.m_sourceValue.GetValue());
	}

	/// <summary>
	/// For each slot, walks up from the item toward this GameObject looking for that slot's root,
	/// then returns the element at the slot's mapped index. An out-of-range index yields null.
	/// </summary>
	public IDataSource GetDataSourceForItem(GameObject item)
	{
		if (m_instantiatedObjects == null || m_sourceValue == null)
		{
			return null;
		}

		Array sourceArray = (Array)m_sourceValue.GetValue();

		// With an override, every item under this array reads the single entry at the override
		// index.
		if (m_childIndexOverride >= 0)
		{
			// Returns null when the override index is past the end of the array.
			if (m_childIndexOverride >= sourceArray.Length)
				return null;

			return (IDataSource)sourceArray.GetValue(m_childIndexOverride);
		}

		GameObject parentObject = this.gameObject;
		for (int instantiatedObjectIndex = 0; instantiatedObjectIndex < m_instantiatedObjects.Length; ++instantiatedObjectIndex)
		{
			GameObject currentChild = item;
			int findIndex = m_reverseOrder ? m_instantiatedObjects.Length - 1 - instantiatedObjectIndex : instantiatedObjectIndex;
			findIndex = GetIndexFromSource(findIndex);
			// During InstantiateObject, a new child's Awake runs inside Instantiate, before its
			// slot is assigned, so the slot is still null and this loop is skipped. The check
			// below then hands an item under this array the element of the first unassigned slot,
			// which is the one being created.
			while (m_instantiatedObjects[instantiatedObjectIndex] != null &&
					currentChild != parentObject && currentChild != null)
			{
				if (currentChild == m_instantiatedObjects[instantiatedObjectIndex].gameObject)
				{
					if (findIndex < sourceArray.Length && findIndex >= 0)
						return (IDataSource)sourceArray.GetValue(findIndex);
				}
				currentChild = currentChild.transform.parent.gameObject;
			}

			// Check if we're the root of the prefab, wouldnt be found in above loop
			if (currentChild.transform.IsChildOf(transform) &&
				m_instantiatedObjects[instantiatedObjectIndex] == null &&
				findIndex < sourceArray.Length && findIndex >= 0)
			{
				return ((IDataSource)sourceArray.GetValue(findIndex));
			}
		}

		return null;
	}

	private void OnDataSourceAdded(IDataSource dataSource)
	{
		IDataSource.OnDataSourceAdded -= new IDataSource.DataSourceCallback(this.OnDataSourceAdded);
		this.UpdateDataBinding();
	}

	/// <summary>
	/// The child is parented under this transform. The numbered name uses the slot number, while
	/// SetIndex gets the mapped entry index.
	/// </summary>
	private void InstantiateObject(int objectIndex)
	{
		int sourceIndex = GetEntryIndex(objectIndex);

		string subType = GetSubTypeAtIndex(sourceIndex);
		DataBindingArrayChild prefabToUse = GetPrefabForSubType(subType);

		m_instantiatedObjects[objectIndex] = UnityEngine.Object.Instantiate(prefabToUse.gameObject, base.gameObject.transform).GetComponent<DataBindingArrayChild>();
		if (m_prefabOverrides.Count > 0)
		{
			m_cachedSubTypes[objectIndex] = subType;
		}

		if (m_numberChildren)
		{
			// For example, a prefab named "Item" gives "Item0", "Item1" and so on.
			m_instantiatedObjects[objectIndex].name = this.m_itemPrefab.name + (objectIndex).ToString();
		}

		// Receives the index of the entry this slot shows (the override index, or the slot after
		// reverse order and index-source mapping), not the slot number.
		m_instantiatedObjects[objectIndex].SetIndex(sourceIndex);
	}

	private void CacheIndexSourceValue()
	{
		if (string.IsNullOrEmpty(this.m_indexSource) || this.m_indexSource == ArrayIndexSourceAttribute.s_noneString)
			return;

		string[] dataPath = this.m_indexSource.Split('/');
		IDataSource dataSource = null;

		if (dataPath.Length > 2)
		{
			DataBindingArray parentDatabindingArray = null;
			DataBindingArrayEntry parentDatabindingEntry = null;
			DataSourceUtils.GetFirstComponentOfAnyInParent(this.transform.parent.transform, out parentDatabindingArray, out parentDatabindingEntry);

			dataSource = (parentDatabindingArray != null ?
							parentDatabindingArray.GetDataSourceForItem(this.gameObject) :
							((parentDatabindingEntry != null) ? parentDatabindingEntry.GetDataSourceForItem(this.gameObject) : null));
		}
		else
		{
			dataSource = IDataSource.GetDataSource(dataPath[0]);
		}

		if (dataSource == null)
			return;

		m_indexSourceValue = dataSource.GetDataValue(dataPath[dataPath.Length - 1]);
		if (m_indexSourceValue != null)
			m_indexSourceValue.ValueChanged += IndexSourceValueChanged;
	}
}
