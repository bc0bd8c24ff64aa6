/*
 * Callback that reports whether an action succeeded, alongside a VOBase instance.
 */
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game 
{
    public delegate void OnActionReturn(bool success, VOBase vo);
}
