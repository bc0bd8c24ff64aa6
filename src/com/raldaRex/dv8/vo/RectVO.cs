using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// Rectangle with x and y position, width and height, filled through the inherited
/// PopulateFromSFObject.
/// </summary>
public class RectVO : VOBase, IVOIn
{
	public float x;
	public float y;
	public float w;
	public float h;

	public RectVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
