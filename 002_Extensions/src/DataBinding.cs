/*
 * Binds one target on this GameObject to a named value from a data source. The target is a field
 * or property of one of its components, or the GameObject's active state. Awake splits
 * m_propertyName and m_dataPath on '/', resolves the target by reflection, then UpdateDataBinding
 * finds the source, subscribes to its ValueChanged and pushes the current value through
 * SourceValueChanged, which converts and writes it. When the source is not registered yet, the
 * binding waits on IDataSource.OnDataSourceAdded and retries. A data path starting with '^' takes
 * its source from an enclosing DataBindingArray or DataBindingArrayEntry instead of the global
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

public class DataBinding : MonoBehaviour
{
	/// <summary>
	/// Reflection result cached per property path string and shared by every DataBinding through
	/// s_fieldInfoCache.
	/// </summary>
	private struct BoundFieldInfo
	{
		public FieldInfo m_boundField;

		public PropertyInfo m_boundProperty;

		public bool m_bindToActive;
	}

	[Tooltip("The target property for this data binding (the property that will be set with the data source value). CONSIDERED IMMUTABLE ONCE THE GAME IS RUNNING.")]
	public string m_propertyName = "";

	[Tooltip("The data source path for this data binding (the value assign to the target property). CONSIDERED IMMUTABLE ONCE THE GAME IS RUNNING.")]
	public string m_dataPath = "";

	[Tooltip("Operation to use to compare the source value")]
	public DataSourceUtils.Operator m_comparison = DataSourceUtils.Operator.NotEqualTo;

	[Tooltip("Use the opposite boolean value when setting the target property")]
	public bool m_oppositeBoolValue = false;

	[TextArea]
	[Tooltip("Provide custom formatting for the value to string")]
	public string m_stringFormat = null;

	[Tooltip("UnityEvent callback on application of DataBinding source value")]
	public UnityEvent m_onValueChange;

	[Tooltip("Number to compare the source value to")]
	public int m_compareTo = 0;

	[SerializeField]
	private bool m_ignoreSourceUpdates = false;

	[Tooltip("Apply updates from source values changed even when GameObject is disabled")]
	public bool m_updateWhenDisabled = false;

	/// <summary>
	/// The component written by reflection, or this GameObject for GameObject/SetActive(); while
	/// null, SourceValueChanged does nothing.
	/// </summary>
	private object m_boundComponent = null;

	private FieldInfo m_boundField = null;

	private PropertyInfo m_boundProperty = null;

	private bool m_bindToActive = false;

	private IDataValue m_sourceValue = null;

	private bool m_isAwake = false;

	/// <summary>
	/// Set when a value arrived while the object was inactive, so OnEnable re-reads the source and
	/// applies it.
	/// </summary>
	private bool m_updateOnEnable = false;

	private bool m_cachedPathComponents = false;

	private string[] m_propertyPathComponents;

	private string[] m_dataPathComponents;

	private DataBindingArray m_sourceDatabindingArray;

	private DataBindingArrayEntry m_sourceDatabindingArrayEntry;

	public static readonly string s_setActiveId = "SetActive()";

	public static readonly string s_gameObject = "GameObject";

	/// <summary>
	/// Splitting "Name[2]" on these gives "Name", "2" and a trailing empty string, so element 1
	/// holds the index.
	/// </summary>
	private static readonly char[] s_indexSplitArray = new char[] { '[', ']' };

	/// <summary>
	/// These static caches are keyed by the raw path string alone, live for the whole program and
	/// are shared by all instances.
	/// </summary>
	private static Dictionary<string, DataBinding.BoundFieldInfo> s_fieldInfoCache = new Dictionary<string, DataBinding.BoundFieldInfo>();

	private static Dictionary<string, string[]> s_propertyPathCache = new Dictionary<string, string[]>();

	private static Dictionary<string, string[]> s_dataPathCache = new Dictionary<string, string[]>();

	public string StringFormat
	{
		get
		{
			return this.m_stringFormat;
		}
		// Re-applies the current source value so a new format shows at once instead of waiting for
		// the next source change.
		set
		{
			if (this.m_stringFormat != value)
			{
				this.m_stringFormat = value;
				if (this.m_sourceValue != null)
				{
					this.SourceValueChanged(this.m_sourceValue.GetValue());
				}
			}
		}
	}

	public bool IgnoreSourceUpdates
	{
		get
		{
			return this.m_ignoreSourceUpdates;
		}
		// Only the change from true to false re-reads the source, because updates that arrived
		// while ignoring were dropped, not queued.
		set
		{
			bool ignoreSourceUpdates = this.m_ignoreSourceUpdates;
			this.m_ignoreSourceUpdates = value;
			if (ignoreSourceUpdates && !value && this.m_sourceValue != null)
			{
				this.SourceValueChanged(this.m_sourceValue.GetValue());
			}
		}
	}

	/// <summary>
	/// Order matters: m_isAwake must be set or UpdateDataBinding returns early, and the path splits
	/// must exist before the target and source are resolved.
	/// </summary>
	private void Awake()
	{
		this.m_isAwake = true;

		this.CachePathComponents();
		this.CachePropertyBinding();
		this.UpdateDataBinding();
	}

	private void OnDestroy()
	{
		this.RemoveBindingData();
	}

	private void OnEnable()
	{
		if (this.m_sourceValue == null)
		{
			return;
		}
		if (this.m_updateOnEnable)
		{
			this.m_updateOnEnable = false;

			this.SourceValueChanged(this.m_sourceValue.GetValue());
		}
	}

	/// <summary>
	/// Unsubscribes from both events so a later rebind does not leave duplicate handlers on the old
	/// value or on OnDataSourceAdded.
	/// </summary>
	private void RemoveBindingData()
	{
		if (this.m_sourceValue != null)
		{
			this.m_sourceValue.ValueChanged -= new IDataValue.ValueChangedDelegate(this.SourceValueChanged);
			this.m_sourceValue = null;
		}
		IDataSource.OnDataSourceAdded -= new IDataSource.DataSourceCallback(this.OnDataSourceAdded);
	}

	/// <summary>
	/// If conversion throws, the error is logged and the unconverted value is returned; the
	/// comparison operator and m_compareTo take part in the conversion.
	/// </summary>
	private object PerformValueConversion(object value, Type to)
	{
		try
		{
			string translationIfAvailable = DataSourceUtils.GetTranslationIfAvailable(this.m_stringFormat);
			value = IDataSource.ConvertFromTo(value, to, translationIfAvailable, this.m_comparison, this.m_compareTo);
		}
		catch (Exception)
		{
			Debug.LogError("DataConversion failed on '" + GameObjectUtils.FullNameAndPath(base.gameObject) + "', property: '" + this.m_propertyName + "'");
		}
		// The inversion applies only when the target type is bool, for example a SetActive
		// binding.
		if (to == IDataSource.s_boolType && this.m_oppositeBoolValue)
		{
			value = !(bool)value;
		}
		return value;
	}

	/// <summary>
	/// SetActive targets are written even while the object is inactive, which lets a binding
	/// reactivate it. Field and property writes are deferred while inactive unless
	/// m_updateWhenDisabled is set. m_onValueChange fires only on the field and property path.
	/// </summary>
	protected virtual void SourceValueChanged(object newValue)
	{
		if (this.m_boundComponent == null
			|| this.m_ignoreSourceUpdates)
		{
			return;
		}

		if (this.m_bindToActive)
		{
			bool bActive = (bool)PerformValueConversion(newValue, IDataSource.s_boolType);
			GameObject boundObject = (GameObject)this.m_boundComponent;

			// Calls SetActive only when the state actually differs, avoiding redundant enable and
			// disable callbacks.
			if (bActive != boundObject.activeSelf)
				boundObject.SetActive(bActive);
		}
		else if (this.m_sourceValue != null)
		{
			if (!base.gameObject.activeInHierarchy && !this.m_updateWhenDisabled)
			{
				this.m_updateOnEnable = true;
				return;
			}

			if (this.m_boundField != null)
			{
				this.m_boundField.SetValue(this.m_boundComponent, PerformValueConversion(newValue, this.m_boundField.FieldType));
			}
			else if (this.m_boundProperty != null)
			{
				this.m_boundProperty.SetValue(this.m_boundComponent, PerformValueConversion(newValue, this.m_boundProperty.PropertyType), null);
			}

			// Invoked after the write, even when neither a field nor a property was resolved and
			// nothing was written.
			UnityEvent onValueChange = this.m_onValueChange;
			if (onValueChange != null)
			{
				onValueChange.Invoke();
			}
		}
	}

	/// <summary>
	/// Runs once per instance; for example "Text/text" splits to ["Text", "text"]. Later path edits
	/// on the same instance are not re-split.
	/// </summary>
	private void CachePathComponents()
	{
		if (m_cachedPathComponents)
			return;

		m_cachedPathComponents = true;

		if (!DataBinding.s_propertyPathCache.TryGetValue(m_propertyName, out m_propertyPathComponents))
		{
			m_propertyPathComponents = m_propertyName.Split('/');
			DataBinding.s_propertyPathCache[m_propertyName] = m_propertyPathComponents;
		}

		if (!DataBinding.s_dataPathCache.TryGetValue(m_dataPath, out m_dataPathComponents))
		{
			m_dataPathComponents = m_dataPath.Split('/');
			DataBinding.s_dataPathCache[m_dataPath] = m_dataPathComponents;
		}
	}

	/// <summary>
	/// Requires at least two property path segments. A field is looked up before a property. If
	/// neither exists, the default record with both null is cached, and the component is still
	/// stored, so updates run but write nothing.
	/// </summary>
	private void CacheBoundFieldInfo(System.Object toBind)
	{
		DataBinding.BoundFieldInfo fi;
		if (!DataBinding.s_fieldInfoCache.TryGetValue(m_propertyName, out fi))
		{
			if (m_propertyPathComponents[1].Equals(s_setActiveId))
			{
				fi.m_bindToActive = true;
				fi.m_boundProperty = null;
				fi.m_boundField = null;
			}
			else
			{
				FieldInfo field = toBind.GetType().GetField(m_propertyPathComponents[1]);
				if (field != null)
				{
					fi.m_bindToActive = false;
					fi.m_boundField = field;
					fi.m_boundProperty = null;
				}
				else
				{
					PropertyInfo property = toBind.GetType().GetProperty(m_propertyPathComponents[1]);
					if (property != null)
					{
						fi.m_bindToActive = false;
						fi.m_boundField = null;
						fi.m_boundProperty = property;
					}
				}
			}
			DataBinding.s_fieldInfoCache[m_propertyName] = fi;
		}
		m_bindToActive = fi.m_bindToActive;
		m_boundField = fi.m_boundField;
		m_boundProperty = fi.m_boundProperty;
		m_boundComponent = toBind;
	}

	/// <summary>
	/// The first property segment takes three forms. "GameObject" followed by SetActive() binds the
	/// active state. "TypeName[n]" picks the n-th component, counting from zero, whose type name
	/// matches. A plain name goes to GetComponent(string).
	/// </summary>
	private void CachePropertyBinding()
	{
		CachePathComponents();

		object boundComponent = null;
		if (m_propertyPathComponents.Length >= 2)
		{
			if (m_propertyPathComponents[0].Equals(s_gameObject) && m_propertyPathComponents[1].Equals(s_setActiveId))
			{
				// This form stores the GameObject directly and skips CacheBoundFieldInfo.
				m_boundComponent = base.gameObject;
				m_bindToActive = true;
			}
			else if (m_propertyPathComponents[0].IndexOf(s_indexSplitArray[0]) >= 0)
			{
				string[] componentAndIndex = m_propertyPathComponents[0].Split(s_indexSplitArray);
				if (componentAndIndex.Length > 1)
				{
					string componentName = componentAndIndex[0];
					// Each earlier match decrements index until it reaches zero; for
					// "AudioSource[1]", the first AudioSource is skipped and the second is bound.
					// int.Parse throws on non-numeric text.
					int index = int.Parse(componentAndIndex[1]);
					Component[] components = GetComponents<Component>();
					for (int i = 0; boundComponent == null && i < components.Length; i++)
					{
						if (components[i].GetType().Name == componentName)
						{
							if (index > 0)
							{
								index--;
							}
							else
							{
								boundComponent = components[i];
							}
						}
					}
				}
			}
			else
			{
				boundComponent = GetComponent(m_propertyPathComponents[0]);
			}

			if (boundComponent != null)
			{
				CacheBoundFieldInfo(boundComponent);
			}
		}

		// Each extra '^' climbs one more level. "^^Src/value" finds the nearest enclosing array or
		// entry, then the next one above that component's parent. The climb stops early when
		// nothing is found or the found component has no parent.
		if (m_dataPathComponents.Length > 1)
		{
			if (m_dataPathComponents[0].StartsWith("^"))
			{
				DataSourceUtils.GetFirstComponentOfAnyInParent(base.transform, out m_sourceDatabindingArray, out m_sourceDatabindingArrayEntry);
				for (int i = 1; i < m_dataPathComponents[0].Length && (m_sourceDatabindingArray != null || m_sourceDatabindingArrayEntry != null); i++)
				{
					if ((m_sourceDatabindingArray == null
						|| m_sourceDatabindingArray.transform.parent == null)
						&& (m_sourceDatabindingArrayEntry == null
							|| m_sourceDatabindingArrayEntry.transform.parent == null)
							)
						break;

					// When both are found, the array is followed in preference to the entry.
					if (m_sourceDatabindingArray != null)
						DataSourceUtils.GetFirstComponentOfAnyInParent(m_sourceDatabindingArray.transform.parent.transform, out m_sourceDatabindingArray, out m_sourceDatabindingArrayEntry);
					else if (m_sourceDatabindingArrayEntry != null)
						DataSourceUtils.GetFirstComponentOfAnyInParent(m_sourceDatabindingArrayEntry.transform.parent.transform, out m_sourceDatabindingArray, out m_sourceDatabindingArrayEntry);
				}
			}
		}
	}

	/// <summary>
	/// Path splits are not redone once cached, so this refreshes only the target resolution and the
	/// source subscription.
	/// </summary>
	public void EditorUpdateDataBinding()
	{
		CachePropertyBinding();
		UpdateDataBinding();
	}

	/// <summary>
	/// Tears down the old subscription first. An enclosing array is asked before an enclosing
	/// entry, then the global source named by the first data segment. The second data segment names
	/// the value, which is pushed once right after subscribing.
	/// </summary>
	public void UpdateDataBinding()
	{
		if (!this.m_isAwake)
		{
			return;
		}

		this.RemoveBindingData();

		IDataSource dataSource = null;
		if (m_sourceDatabindingArray != null)
		{
			dataSource = m_sourceDatabindingArray.GetDataSourceForItem(base.gameObject);
		}
		else if (m_sourceDatabindingArrayEntry != null)
		{
			dataSource = m_sourceDatabindingArrayEntry.GetDataSourceForItem(base.gameObject);
		}

		if (dataSource == null)
		{
			dataSource = IDataSource.GetDataSource(this.m_dataPathComponents[0]);
			if (dataSource == null)
			{
				// Removing before adding keeps exactly one subscription even if this runs several
				// times before any source appears.
				IDataSource.OnDataSourceAdded -= new IDataSource.DataSourceCallback(this.OnDataSourceAdded);
				IDataSource.OnDataSourceAdded += new IDataSource.DataSourceCallback(this.OnDataSourceAdded);
				return;
			}
		}
		IDataValue dataValue = (dataSource != null) ? dataSource.GetDataValue(this.m_dataPathComponents[1]) : null;
		if (dataValue != null)
		{
			this.m_sourceValue = dataValue;
			this.m_sourceValue.ValueChanged += new IDataValue.ValueChangedDelegate(this.SourceValueChanged);
			this.SourceValueChanged(this.m_sourceValue.GetValue());
		}
	}

	/// <summary>
	/// Fires for any newly added source, not only the one wanted; if it is still missing,
	/// UpdateDataBinding subscribes again.
	/// </summary>
	private void OnDataSourceAdded(IDataSource dataSource)
	{
		IDataSource.OnDataSourceAdded -= new IDataSource.DataSourceCallback(this.OnDataSourceAdded);
		this.UpdateDataBinding();
	}
}
