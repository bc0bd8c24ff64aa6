/*
 * Enum of five alignment positions, horizontal and vertical mixed; LEFT is the default.
 */
namespace com.raldaRex.dv8.util 
{
    public enum Alignment
    {
        LEFT,
        RIGHT,
        TOP,
        BOTTOM,
        CENTER
    }

}
