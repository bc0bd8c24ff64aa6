/*
 * One walkthrough stage with map and logic lookup ids, stage data and its own progress range.
 */
namespace com.raldaRex.dv8.vo {
public class WalkthroughStageVO : VOBase, IVOIn {

	public string				id;
	public string				name;
	public string				version;
	public int					maxProgress;
	public string				mapLookupId;
	public string				logicLookupId;
	public bool					isLogicOnly;
	public string				walkthroughData;

	public int			index;
	public int			relativeMinProgress;
	public int			relativeMaxProgress;
	
	/// <summary>
	/// Complete once progress reaches relativeMaxProgress: with 5, progress 5 is complete and 4 is
	/// not.
	/// </summary>
	public bool IsComplete(int progress ) { return relativeMaxProgress <= progress; }


	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
