/*
 * Reads cash cost, coin cost and unlock level from the core data, cast with "as" to the
 * purchasable value object.
 */
using UnityEngine;

using com.raldaRex.dv8.vo;


public class PurchasableObject : GridObject
{
	public PurchasableGridObjectVO CorePurchase { get { return CoreData as PurchasableGridObjectVO; } }

	public virtual int GetCostCash()
	{
		return CorePurchase.costCash;
	}

	public virtual int GetCostCoins()
	{
		return CorePurchase.costCoins;
	}

	public override int GetUnlockLevel()
	{
		return CorePurchase.minLevel;
	}
}
