using UnityEngine;

// Add this script to any GameObject in the Interface that can be spawned by an Effect
// script such as ParentTransformScalePosition or Link
public class InterfaceToken : CachedMB
{
    public string token;

    public void OnDestroy()
    {
        // Tokens are cleared on destroy even if none was registered, since an empty token skips
        // registration.
        UIManager.ClearToken(gameObject);
    }

    public void Awake()
    {
        if (!string.IsNullOrEmpty(token))
        {
            UIManager.RegisterToken(gameObject, token);
        }
    }

}
