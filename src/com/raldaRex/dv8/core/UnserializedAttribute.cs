using System;

namespace com.raldaRex.dv8.core
{
	/// <summary>
	/// Marks a public field that is not sent when its object is serialized.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class UnserializedAttribute : Attribute
	{
	}
}
