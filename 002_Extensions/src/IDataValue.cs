/// <summary>
/// A value a data source exposes by name; bindings listen to ValueChanged.
/// </summary>
public interface IDataValue
{
	delegate void ValueChangedDelegate(object newValue);

	event ValueChangedDelegate ValueChanged;

	object GetValue();
}

public class DataValue<T> : IDataValue
{
	private T m_value;

	public event IDataValue.ValueChangedDelegate ValueChanged;

	public object GetValue()
	{
		return m_value;
	}

	public T GetTypedValue()
	{
		return m_value;
	}

	/// <summary>
	/// Raises ValueChanged only when the value really changes.
	/// </summary>
	public void SetValue(T value)
	{
		if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(m_value, value))
		{
			return;
		}
		m_value = value;
		ValueChanged?.Invoke(value);
	}
}
