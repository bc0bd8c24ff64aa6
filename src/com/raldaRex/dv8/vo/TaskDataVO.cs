using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// Pairs a task's core definition with the player's progress on it.
/// </summary>
public class TaskDataVO : VOBase, IVOIn
{
	public TaskVO coreData;
	public PlayerTaskVO playerData;

	public TaskDataVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
