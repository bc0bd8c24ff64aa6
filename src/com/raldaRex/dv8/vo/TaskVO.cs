/*
 * Task definition data filled from a server object by VOBase, which matches each incoming key to a
 * public field of the same name.
 */
namespace com.raldaRex.dv8.vo {
public class TaskVO : VOBase, IVOIn {

	public string				googleAchievementId;
	public string				iconClassName;
	public string 				iconLibraryName;
	public SubTaskVO[]			subTasks;
	public string[]				preRequisites;
	public string[]				unlocksTasks;
	public string				category;
	public string				name;
	public int					sortOrder;
	public int					coins;
	public int					cash;
	public int					wood;
	public int					xp;
	public string				id;


	/// <summary>
	/// VOFactory reaches the reflective VOBase populator through this interface method.
	/// </summary>
	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
