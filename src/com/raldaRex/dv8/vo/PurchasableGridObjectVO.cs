/*
 * Shop-facing core data for a grid object: icon and portrait names, effective prices after
 * discount, and per-level placement limits. Placement limits come from the string array
 * maxAllowed. It is parsed once into maxAllowedLookup and indexed by the player's dependency
 * level, and HasMaxAllowed compares that limit with the count in the shop data.
 */
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;
using UnityEngine;
using System;

namespace com.raldaRex.dv8.vo
{
public class PurchasableGridObjectVO : GridObjectVO, IVOIn
{
	/// <summary>
	/// One entry per level as a string. Entry i applies at level i+1.
	/// </summary>
	public string[] maxAllowed;
	public int[] maxAllowedLookup;

	public int levelRequired;

	public string shopIconLibraryName;
	public string shopIconClassName;
	public string shopPortraitLibraryName;
	public string shopPortraitClassName;
	public int maxCapacity;
	public int minLevel;
	public int featuredOrder;
	public int costCoins;
	public int costCash;
	public int sortOrder;
	public int sellPrice;
	public int discountPercentage;

	public bool isNew;

	public PurchasableGridObjectVO()
	{}

	public string GetIconName()
	{
		// Falls back to the object name when there is no icon class. Otherwise "shop.image.Tank"
		// becomes "ImageTank".
		if (string.IsNullOrEmpty(shopIconClassName))
		{
			return name;
		}

		return shopIconClassName.Replace("shop.image.", "Image");
	}

	/// <summary>
	/// Discounted price rounded down: 250 coins at 15% gives 250 - 37.5 = 212.5, returned as 212.
	/// </summary>
	public int CostCoinsEffective()
	{
		return (int)Mathf.FloorToInt(costCoins - costCoins * (discountPercentage / 100f));
	}

	public int CostCashEffective()
	{
		return (int)Mathf.FloorToInt(costCash - costCash * (discountPercentage / 100f));
	}

	/// <summary>
	/// A limit of 0 or below never counts as reached, so an object with no maxAllowed is unlimited.
	/// </summary>
	public bool HasMaxAllowed()
	{
		int maxAllowed = GetMaxAllowed();
		int count = GameManager.ShopData.GetCount(type(), id);

		if (maxAllowed > 0 && count >= maxAllowed)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Caches the first level whose limit is non-zero: ["0","0","3"] gives 3. If every entry is
	/// zero, levelRequired stays 0 and the search runs again on each call.
	/// </summary>
	public virtual int GetLevelRequired()
	{
		if (maxAllowed == null)
		{
			return 1;
		}

		if (levelRequired == 0)
		{
			for(int i=0; i<maxAllowed.Length; i++)
			{
				if (Convert.ToInt32(maxAllowed[i]) != 0)
				{
					levelRequired = i+1;
					break;
				}
			}
		}

		return levelRequired;
	}

	/// <summary>
	/// Returns -1 when there are no limits. The parsed lookup is built on the first call and reused
	/// afterwards.
	/// </summary>
	public virtual int GetMaxAllowed()
	{
		if (maxAllowed == null)
		{
			return -1;
		}

		if (maxAllowedLookup == null)
		{
			maxAllowedLookup = new int[maxAllowed.Length];
			for(int i=0; i<maxAllowed.Length; i++)
			{
				maxAllowedLookup[i] = Convert.ToInt32(maxAllowed[i]);
			}
		}

		int level = GameManager.GetDependencyLevel(this);
		int index = level - 1;
		int length = maxAllowedLookup.Length;

		if (length == 0)
		{
			return 0;
		}

		// Levels past the table use the last entry. With lookup [1,2,4], level 2 gives 2 and level
		// 5 gives 4.
		if (level >= length)
		{
			return maxAllowedLookup[length-1];
		}

		return maxAllowedLookup[index];
	}

	public virtual string GetPortraitName()
	{
		if (string.IsNullOrEmpty(shopPortraitClassName))
		{
			return name;
		}

		return shopPortraitClassName.Replace("shop.portrait.", "Portrait");
	}

	public virtual string GetLargePortrait()
	{
		return GetPortraitName();
	}

	public virtual string GetPortraitAtlas()
	{
		return "ConstructionPortrait";
	}

	public virtual bool HasInfoDisplay()
	{
		return true;
	}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
