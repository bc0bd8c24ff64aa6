/*
 * Declares internal metadata for a reflected member or field, a condition enum, and delegate types
 * for exporting, importing and creating wrappers.
 */
using System;
using System.Reflection;

namespace LitJson
{
	internal struct PropertyMetadata
	{
		public MemberInfo	Info;
		public bool			IsField;
		public Type			Type;
	}


	internal enum Condition {

		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}

	internal delegate void ExporterFunc (object obj, JsonWriter writer);
	/// <summary>
	/// The generic exporter and importer forms are public; the object-typed forms stay internal to
	/// the assembly.
	/// </summary>
	public delegate void ExporterFunc<T> (T obj, JsonWriter writer);

	internal delegate object ImporterFunc (object input);
	public delegate TValue ImporterFunc<TJson, TValue> (TJson input);

	public delegate IJsonWrapper WrapperFactory ();
}
