/*
 * A purchasable grid object whose move-mode check always allows moving unless a subclass overrides
 * it.
 */
using UnityEngine;

public class MovableObject : PurchasableObject
{
	public virtual bool CanEnterMoveMode()
	{
		return true;
	}
}
