/*
 * Reflection-based conversion between data objects and Sfs2X SFS objects. GetSFSFromVO writes each
 * non-null public instance field into an inner object stored under the empty key and tags the
 * outer object with the full type name, the shape VOFactory.FromSFSObject reads back.
 * PopulateFromSFObject runs the other way: each key naming a public field is converted by
 * SetFieldValue, SetArrayValues and GetTypedValue, nested VOs are rebuilt through VOFactory, and
 * OnLoad runs after all keys. Both directions pick conversions from the field type's name string.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;
using System.Linq;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.vo {

 public class VOBase {
	
	
	
	
	/// <summary>
	/// Set by subclass constructors for type(); being protected, reflection over public fields
	/// never serializes it.
	/// </summary>
	protected string _type;
	
	///////////////////////////////////////////////////////////////////////////////

	public VOBase() {
	}



	/*
		Returns the type name of this data object, used to tell data objects apart
		without resorting to native types.
	 */
	public virtual string type() {
		return this._type;
	}
	
	//////////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// Serialize Methods


	public virtual void OnLoad() {}

	/// <summary>
	/// Example: a TournamentPlayerVO comes out as { "": {playerId, playerName, score}, "type":
	/// "com.raldaRex.dv8.vo.TournamentPlayerVO" }.
	/// </summary>
	public ISFSObject GetSFSFromVO() {
		
		Type inType = this.GetType();
		SFSObject outObj = new SFSObject();
		SFSObject classObj = new SFSObject();
		FieldInfo[] outInfo = inType.GetFields(BindingFlags.Public | BindingFlags.Instance);
		
		Array.ForEach<FieldInfo>(outInfo, f => SetTypeFieldSFS(f, classObj, f.GetValue(this)));

		outObj.PutSFSObject(string.Empty, classObj);
		// Type.GetType resolves this unqualified name only from the calling assembly or the core
		// library.
		outObj.PutUtfString("type", inType.ToString());
		
		return outObj;
	}

		
	/// <summary>
	/// Writes one field under its own name, choosing the SFS call from the declared type name;
	/// arrays, lists and dictionaries choose per element from each value's runtime type.
	/// </summary>
	public void SetTypeFieldSFS(FieldInfo info, ISFSObject wrapper, object inputValue) {
		// if the object is null or marked as unserialized then return
		if(inputValue == null || GameUtil.IsUnserialized(info)) return;
		
		string type = info.FieldType.ToString();
		string key = info.Name;
		
		if( info.FieldType.IsArray ) {
			Array vectorVals = (Array)inputValue;
			
			SFSArray sOut = new SFSArray();
							
			// Elements other than bool, float, double, int, uint or VOBase are cast to string, so
			// element types must be one of these or string.
			foreach(object val in vectorVals) {
				if(val is Boolean)			sOut.AddBool(Convert.ToBoolean(val));
				else if(val is float)		sOut.AddFloat(Convert.ToSingle(val));
				else if(val is double)		sOut.AddDouble(Convert.ToDouble(val));
				else if(val is Int32 || val is uint) sOut.AddInt(Convert.ToInt32(val));
				else if(val is VOBase)		sOut.AddSFSObject(((VOBase)val).GetSFSFromVO());
				else						sOut.AddUtfString((string)val);
			}
			
			wrapper.PutSFSArray(key, sOut);
			
		} else {
			// Matches the FieldType.ToString() name, e.g. "System.Int32"; any other name falls to
			// the substring tests in default.
			switch(type) {
				case "System.String":
					wrapper.PutUtfString(key, (string)inputValue);
					break;
				case "System.Boolean":
					wrapper.PutBool(key, Convert.ToBoolean(inputValue));
					break;
				case "System.Double":
					wrapper.PutDouble(key, Convert.ToDouble(inputValue));
					break;
				case "System.Float":
					wrapper.PutFloat(key, Convert.ToSingle(inputValue));
					break;
				case "System.Single":
					wrapper.PutFloat(key, Convert.ToSingle(inputValue));
					break;
				// Object fields are not written, though GetTypedValue reads them back raw.
				case "System.Object":
					break;
				// uint goes out as an SFS int; a value above Int32.MaxValue makes Convert.ToInt32
				// throw OverflowException.
				case "System.UInt32":
				case "System.Int32":
					wrapper.PutInt(key, Convert.ToInt32(inputValue));
					break;
				default:
					// Dictionary is tested before List, so a Dictionary with List values is still
					// written as a nested object keyed by each key's ToString().
					if(type.IndexOf("Dictionary") > -1) {
						SFSObject sOut = new SFSObject();
						foreach (DictionaryEntry item in (IDictionary)inputValue) {
							string nkey = item.Key.ToString();
							
							if(item.Value is Boolean)		 sOut.PutBool(nkey, (Boolean)item.Value);
							else if(item.Value is float)	 sOut.PutFloat(nkey, Convert.ToSingle(item.Value));
							else if(item.Value is double)	 sOut.PutDouble(nkey, Convert.ToDouble(item.Value));
							else if(item.Value is Int32 || item.Value is uint) sOut.PutInt(nkey, Convert.ToInt32(item.Value));
							else if(item.Value is VOBase)	 sOut.PutSFSObject(nkey, ((VOBase)item.Value).GetSFSFromVO());
							else						     sOut.PutUtfString(nkey, (string)item.Value);
						}
						
						wrapper.PutSFSObject(key, sOut);
					} else if(type.IndexOf("List") > -1) {
						IList listVals = (IList)inputValue;
						
						SFSArray sOut = new SFSArray();
						
						foreach (object val in listVals) {
							if(val is Boolean)			sOut.AddBool((Boolean)val);
							else if(val is float)		sOut.AddFloat(Convert.ToSingle(val));
							else if(val is double)		sOut.AddDouble(Convert.ToDouble(val));
							else if(val is Int32 || val is uint) sOut.AddInt(Convert.ToInt32(val));
							else if(val is VOBase)		sOut.AddSFSObject(((VOBase)val).GetSFSFromVO());
							else						sOut.AddUtfString((string)val);
						}
						
						wrapper.PutSFSArray(key, sOut);
						
					} else {
						// ".vo." marks a class from this namespace, nested with its own type tag
						// so VOFactory can rebuild it; any other type is logged and left out.
						if(type.IndexOf(".vo.") > -1) wrapper.PutSFSObject(key, ((VOBase)inputValue).GetSFSFromVO());
						else DBG.Error("[VOBase::SetTypeFieldSFS] " + info.Name + " " + type);
					}
					break;
			}		
		}
	}
	
	//////////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// Deserialize Methods
	
	public void PopulateFromSFObject(ISFSObject data) {
		SFSDataWrapper dataWrap = null;
		FieldInfo field = null;
		object value = null;
		
		Type inType = this.GetType();
		 		
		// Keys without a public field of that name are ignored, and fields with no key keep their
		// values, so a partial object updates only what it carries.
		foreach(string k in data.GetKeys()) {
			if(inType.GetField(k) == null) continue;
			
			dataWrap = data.GetData(k);
			value = dataWrap.Data;
			
			// Only NullReferenceException is caught, so other keys still load; any other exception
			// stops population before OnLoad.
			try {
				field = inType.GetField(k);
				SetFieldValue(field, value);
			}catch(System.NullReferenceException e) {
				DBG.Error("[VOBase::PopulateFromSFSObject::" + k + "] " + e.Message);
			}
		}
		// Runs after every key is applied, so overrides can derive values from populated fields.
		OnLoad();
	}
	
	/*
		protected so that vo's can call it if needed
	 */
	protected void SetFieldValue(FieldInfo field, object inputValue) {
		string type = field.FieldType.ToString();
		
		// check if the Field is for an array object and set it
		if( !field.FieldType.IsArray ) {
			// If conversion throws, the error is logged and null is assigned, clearing a reference
			// field.
			object value = null;
			try {
				value = GetTypedValue(type, inputValue, field.Name);
			} catch(Exception) {
				DBG.Error( L.Log("VOBase::SetFieldValue::" + field.Name + "", "(" + field.GetType().Name + "") );
			}
			field.SetValue(this, value);
			
		} else {
			// A null input only logs; the null then reaches SetArrayValues, whose values.Count
			// throws a NullReferenceException caught per key in PopulateFromSFObject.
			if(!(inputValue is ISFSArray)){
				if(inputValue == null) {
					DBG.Error("VOBase::SetFieldValue", "Input value is not an ISFSArray, it is NULL!");
				} else {
					DBG.Error("VOBase::SetFieldValue", "Input value is not an ISFSArray, it is a: " + inputValue.GetType().Name);
				}
			}
			
			SetArrayValues(field, (ISFSArray)inputValue);
		}
	}

	/// <summary>
	/// Builds a new array of the field's exact type sized to the SFS array, converting each element
	/// with GetTypedValue and the element type name.
	/// </summary>
	protected void SetArrayValues(FieldInfo field, ISFSArray values) {
		string type = field.FieldType.ToString();
		// Strips the array suffix: "System.Int32[]" becomes "System.Int32".
		string subType = type.Substring(0, type.IndexOf("["));
		
		// Single, Int32 and Boolean get typed arrays because value-type arrays cannot be cast to
		// object[].
		if(field.FieldType == typeof(Single[])) {
			Single[] v = new Single[values.Count];
			for(int i = 0; i < values.Count; i++) {
				v[i] = System.Convert.ToSingle(GetTypedValue(subType, values.GetElementAt(i), field.Name));
			}
			field.SetValue(this, v);

		} else if(field.FieldType == typeof(Int32[])) {
			Int32[] v = new Int32[values.Count];
			for(int i = 0; i < values.Count; i++) {
				v[i] = System.Convert.ToInt32(GetTypedValue(subType, values.GetElementAt(i), field.Name));
			}
			field.SetValue(this, v);

		} else if(field.FieldType == typeof(Boolean[])) {
			Boolean[] v = new Boolean[values.Count];
			for(int i = 0; i < values.Count; i++) {
				v[i] = System.Convert.ToBoolean(GetTypedValue(subType, values.GetElementAt(i), field.Name));
			}
			field.SetValue(this, v);			
		}
		else {
			// Reference element types go through object[] by array covariance: a TerritoryDataVO[]
			// field gets a TerritoryDataVO[] whose elements come from VOFactory via the ".vo."
			// branch.
			object[] v = (object[])Activator.CreateInstance(field.FieldType, values.Count);
			for(int i = 0; i < values.Count; i++) {
				v[i] = (GetTypedValue(subType, values.GetElementAt(i), field.Name));
			}
			field.SetValue(this, v);
		}	
	}

	/// <summary>
	/// Scalars convert through ToString and a TryParse helper, so an unparsable value becomes 0 or
	/// false instead of failing; a null input throws at ToString. fieldName only labels log
	/// messages.
	/// </summary>
	protected object GetTypedValue(string type, object inputValue, string fieldName) {
		object val = null;
		switch(type) {
			case "System.String":
				val = inputValue.ToString();
				break;
			case "System.UInt32":
				val = GetUint(inputValue.ToString());
				break;
			case "System.Int32":
				val = GetInt(inputValue.ToString());
				break;
			case "System.Boolean":
				val = GetBool(inputValue.ToString());
				break;
			case "System.Double":
				val = GetDouble(inputValue.ToString());
				break;
			case "System.Float":
				val = GetFloat(inputValue.ToString());
				break;
			case "System.Single":
				val = GetFloat(inputValue.ToString());
				break;
			case "System.Object":
				val = inputValue;
				break;
			default:
				if(type.IndexOf("IList") > -1 || type.IndexOf("Generic.List") > -1) {
					// Example: "System.Collections.Generic.List`1[System.String]" matches
					// "[System.String]", trimmed to "System.String".
					var genericType = Regex.Match(type, @"\[([^]]*)\]").Value;
					var typeName = genericType.Substring(1, genericType.Length-2);
					val = GetList(inputValue, typeName);
				} else if (type.IndexOf("Dictionary") > -1) {
					
					// Dictionary<string, object> takes raw values, with nested objects turned into
					// VOs.
					if(type.Contains("System.String,System.Object")) {
						val = GetDictionary(inputValue);
					} else {
						// The greedy match on "...Dictionary`2[System.String,System.Int32]" yields
						// "System.String,System.Int32", and the part after the comma is the value
						// type.
						var genericType = Regex.Match(type, @"\[(.*)\]").Value;
						var typeName = genericType.Substring(1, genericType.Length-2);
						var typeArr = typeName.Split(',');
						var valueType = typeArr[1];
						
						val = GetDictionary(inputValue, valueType);
					}
				} else if (type.IndexOf(".vo.") > -1) {
					if(inputValue is ISFSObject) 
						val = VOFactory.FromSFSObject((ISFSObject)inputValue);
				} else {
					DBG.Error("[VOBase::GetTypedValue::" + fieldName + "] Type: " + type + " Value: " + inputValue.ToString());
				}
				break;
		}
		return val;
	}
	
	/// <summary>
	/// Returns null for anything but an ISFSObject; nested SFS objects become VOs through VOFactory
	/// and other values stay as raw SFS data.
	/// </summary>
	protected IDictionary GetDictionary(object inputValue, string type=null) {
		if(!(inputValue is ISFSObject)) return null;
		
		ISFSObject obj = (ISFSObject)inputValue;
		var tempDic = new Dictionary<string, object>();
		SFSDataWrapper wrapper;
		object wrapData = null;
		
		foreach(string key in obj.GetKeys()) {
			wrapper = obj.GetData(key);
			wrapData = wrapper.Data;
			
			if(wrapper.Type == (int)SFSDataType.SFS_OBJECT) {
				tempDic[key] = (VOBase)VOFactory.FromSFSObject((ISFSObject)wrapData);
			} else {
				tempDic[key] = wrapData;
			}
		}
		
		// Entries are copied into a Dictionary<string, T> without conversion, so each raw value
		// must already be a T or the typed indexer throws.
		if(!string.IsNullOrEmpty(type)) {
			Type t = Type.GetType(type);
			Type dictType = typeof(Dictionary<,>).MakeGenericType(typeof(string), t);
			IDictionary v = (IDictionary)Activator.CreateInstance(dictType);
			foreach(KeyValuePair<string,object> entry in tempDic) {
				v[entry.Key] = entry.Value;
			}
			return v;
		}
		
		return (tempDic);
	}
	
	/// <summary>
	/// Resolves the element type with Type.GetType and passes each index as the log label.
	/// </summary>
	protected IList GetList(object inputValue, string genericType) {
		ISFSArray vals = (ISFSArray)inputValue;
		
		Type listType = typeof(List<>).MakeGenericType(Type.GetType(genericType));
		
		IList v = (IList)Activator.CreateInstance(listType);
		for(int i = 0; i < vals.Count; i++) {
			v.Add(GetTypedValue(genericType, vals.GetElementAt(i), i+""));
		}
		
		return v;
	}
	
	/// <summary>
	/// A failed TryParse leaves 0, so "abc" or "-1" both give 0 here.
	/// </summary>
	protected uint GetUint(string input) {
		uint val;
		uint.TryParse(input, out val);
		return val;
	}
	
	protected int GetInt(string input) {
		int val;
		int.TryParse(input, out val);
		return val;
	}
	
	/// <summary>
	/// Only "true" or "false" in any letter case parse; "1" gives false.
	/// </summary>
	protected bool GetBool(string input) {
		bool val;
		bool.TryParse(input, out val);
		return val;
	}
	
	protected double GetDouble(string input) {
		double val;
		double.TryParse(input, out val);
		return val;
	}

	protected float GetFloat(string input) {
		float val;
		float.TryParse(input, out val);
		return val;
	}

} // end class VOBase

} // end namespace
