/*
 * Invokes the assigned ReturnVoid callback, if one is set, when this component is destroyed.
 */
using UnityEngine;
using com.raldaRex.dv8.util;

public class SimpleOnDestroy : CachedMB 
{
    public ReturnVoid onDestroy;

    void OnDestroy() 
    {
        if(onDestroy != null)
        {
            onDestroy();
        }
    }
}
