using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// A sector id with the library and class names of its enemy icon.
/// </summary>
public class SectorVO : VOBase, IVOIn
{
	public string id;
	public string enemyIconLibraryName;
	public string enemyIconClassName;

	public SectorVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
