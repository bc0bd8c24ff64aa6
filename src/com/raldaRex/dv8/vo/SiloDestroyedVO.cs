using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// Per-resource limits and the loot type and amount from a destroyed silo.
/// </summary>
public class SiloDestroyedVO : VOBase, IVOIn
{
	public int coinsLimit;
	public int insectsLimit;
	public int vegLimit;
	public int meatLimit;
	public int woodLimit;

	public string lootType;
	public int loot;

	public SiloDestroyedVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
