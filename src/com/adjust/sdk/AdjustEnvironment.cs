/*
 * Enum of two environment values; Sandbox is zero and therefore the default.
 */
namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    };
}
