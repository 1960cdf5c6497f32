using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// A set of named data values. Sources are found by name through GetDataSource; array entries of a
/// data value can be sources themselves.
/// </summary>
public interface IDataSource
{
	delegate void DataSourceCallback(IDataSource dataSource);

	static event DataSourceCallback OnDataSourceAdded;

	static readonly Type s_boolType = typeof(bool);

	private static readonly Dictionary<string, IDataSource> s_dataSources = new Dictionary<string, IDataSource>();

	static IDataSource GetDataSource(string name)
	{
		s_dataSources.TryGetValue(name, out IDataSource dataSource);
		return dataSource;
	}

	static void Register(string name, IDataSource dataSource)
	{
		s_dataSources[name] = dataSource;
		OnDataSourceAdded?.Invoke(dataSource);
	}

	/// <summary>
	/// The public field or property of that name holding a data value, or null.
	/// </summary>
	IDataValue GetDataValue(string name)
	{
		FieldInfo field = GetType().GetField(name);
		PropertyInfo property = field == null ? GetType().GetProperty(name) : null;
		return (field != null ? field.GetValue(this) : property?.GetValue(this)) as IDataValue;
	}

	static object ConvertFromTo(object value, Type to, string format, DataSourceUtils.Operator op, int compareTo)
	{
		if (to == typeof(string))
		{
			return string.IsNullOrEmpty(format) ? value?.ToString() : string.Format(format, value);
		}
		if (to.IsInstanceOfType(value))
		{
			return value;
		}
		if (to == s_boolType)
		{
			if (value == null || !(value is IConvertible) || value is string)
			{
				return value != null;
			}
			int comparison = Convert.ToDouble(value).CompareTo((double)compareTo);
			switch (op)
			{
				case DataSourceUtils.Operator.EqualTo: return comparison == 0;
				case DataSourceUtils.Operator.LessThan: return comparison < 0;
				case DataSourceUtils.Operator.LessThanOrEqualTo: return comparison <= 0;
				case DataSourceUtils.Operator.GreaterThan: return comparison > 0;
				case DataSourceUtils.Operator.GreaterThanOrEqualTo: return comparison >= 0;
				default: return comparison != 0;
			}
		}
		return Convert.ChangeType(value, to);
	}
}

/// <summary>
/// A data source with one instance per type, made on first use and registered under the type's name.
/// </summary>
public abstract class DataSource<T> : IDataSource where T : DataSource<T>, new()
{
	private static T s_instance;

	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new T();
				IDataSource.Register(typeof(T).Name, s_instance);
			}
			return s_instance;
		}
	}
}

public class MissionsDataSource : DataSource<MissionsDataSource>
{
	public DataValue<float> FadeToBlackAlpha = new DataValue<float>();
	public DataValue<bool> HasUnseenMissions = new DataValue<bool>();
	public DataValue<bool> ShowMissions = new DataValue<bool>();
	public DataValue<bool> ShowCursor = new DataValue<bool>();
}

/// <summary>
/// An entry of an index-source array: the source index a DataBindingArray child reads.
/// </summary>
public class IndexDataSource : IDataSource
{
	public DataValue<int> Index = new DataValue<int>();
}
