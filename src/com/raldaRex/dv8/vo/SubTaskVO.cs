using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// One step of a task: icons, needed quantity, skip cost, and the action and target types it
/// matches, with an alternative target type.
/// </summary>
public class SubTaskVO : VOBase, IVOIn
{
	public string iconClassName;
	public string iconLibraryName;
	public int quantityNeeded;
	public int skipCost;

	public string altTargetType;
	public string actionType;
	public string targetType;
	public string id;

    public SubTaskVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
