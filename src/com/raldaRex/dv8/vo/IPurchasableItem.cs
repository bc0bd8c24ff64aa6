/*
 * Contract for purchasable items: a single method that returns a type string.
 */
namespace com.raldaRex.dv8.vo
{
	public interface IPurchasableItem
	{
		string type();
	}
}
