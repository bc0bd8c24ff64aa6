/*
 * Lets any number of callbacks subscribe to a hook; each receives the hook and optional data when
 * Call runs. VarContainer pairs a value with an instance.
 */
using System.Collections.Generic;

namespace com.raldaRex.dv8.game
{
	public class EasyHook
	{
		public HashSet<EasyHookCallback> observers;

		public EasyHook()
		{
			observers = new HashSet<EasyHookCallback>();
		}

		public void Add(EasyHookCallback callback)
		{
			observers.Add(callback);
		}

		public void Remove(EasyHookCallback callback)
		{
			observers.Remove(callback);
		}

		/// <summary>
		/// Callbacks run in HashSet order; adding or removing one during Call makes the enumeration
		/// throw.
		/// </summary>
		public void Call(object data = null)
		{
			foreach (EasyHookCallback observer in observers)
			{
				observer.Invoke(this, data);
			}
		}

		public void Clear()
		{
			observers.Clear();
		}
	}

	public class VarContainer
	{
		public object value;
		public object instance;
		
		public VarContainer(object instance, object data)
		{
			this.instance = instance;
			value = data;
		}
	}
}
