/*
 * Enum of two sound categories: Effects is zero, Music is one.
 */
namespace com.raldaRex.dv8
{
    public enum SoundType
    {
        Effects,
        Music
    }
}
