/*
 * Class-only attribute that stores one Type, given to its constructor, in m_baseType.
 */
using System;
using UnityEngine.UI;

[AttributeUsage(AttributeTargets.Class)]
public class BaseDataSourceAttribute : Attribute
{
	public BaseDataSourceAttribute(Type baseType)
	{
		m_baseType = baseType;
	}

	public Type m_baseType = null;
}
