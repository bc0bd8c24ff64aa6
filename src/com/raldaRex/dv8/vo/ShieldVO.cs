using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// A purchasable shield lasting `duration`. It uses a fixed icon and a localized description in
/// place of the shop icon fields and the info panel.
/// </summary>
public class ShieldVO : PurchasableGridObjectVO, IPurchasableItem, IVOIn
{
	public int duration;

	public ShieldVO()
	{}

	// IPurchasableItem
	public override string type()
	{
		return "shield";
	}

	public override string GetPortraitName()
	{
		return "shopCategoryShieldsIcon";
	}

	public override string GetPortraitAtlas()
	{
		return "Icons";
	}

	public override string GetDescription()
	{
		// The description is the localized "shieldDescription" string.
		return L.S("shieldDescription");
	}

	public override bool HasInfoDisplay()
	{
		return false;
	}
}
}
