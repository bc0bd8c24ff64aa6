/*
 * Callback signature that receives the EasyHook instance and an untyped data object.
 */
namespace com.raldaRex.dv8.game
{
    public delegate void EasyHookCallback(EasyHook hook, object data);

}
