/*
 * A shop item that grants an amount of one resource. Its portrait and name come from
 * ResourceManager rather than from shop icon fields.
 */
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
public class ResourceKitVO : PurchasableGridObjectVO, IPurchasableItem, IVOIn
{
	public string resource;
	public int resourceQuantity;

	public ResourceKitVO()
	{}

	public override string type()
	{
		return "resourceKit";
	}

	// IPurchasableItem
	public override string GetPortraitName()
	{
		// The portrait is the store icon for the granted resource, taken from the Icons atlas.
		return ResourceManager.GetSimpleIconStore(resource);
	}

	public override string GetPortraitAtlas()
	{
		return "Icons";
	}

	public override bool HasInfoDisplay()
	{
		return false;
	}

	public override string GetName()
	{
		// A quantity of 500 gives "500 x " followed by the resource's display name.
		return resourceQuantity + " x " + ResourceManager.ResourceToName(resource);
	}
}
}
