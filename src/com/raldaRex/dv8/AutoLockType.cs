/*
 * Enum of four auto-lock modes; DoubleTapAttack is zero, so it is the default.
 */
namespace com.raldaRex.dv8
{
	public enum AutoLockType
	{
		DoubleTapAttack,
		DoubleTapLock,
		SingleTapOnly,
		NoAutoLock,
	
	}
}
