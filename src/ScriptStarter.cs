using UnityEngine;

/// <summary>
/// A simple script that points to another and turns it on and off. Useful for scripts that need waiting to start.
/// </summary>
public class ScriptStarter : MonoBehaviour {

    public MonoBehaviour[] scriptsToEnable;

    /// <summary>
    /// Null entries are skipped; the rest change in array order.
    /// </summary>
    void Toggle(bool onOff)
    {
        foreach (MonoBehaviour script in scriptsToEnable)
        {
            if(script != null)
                script.enabled = onOff;
        }
    }

    // Initial script turn-on
    public void TurnOn()
    {
        Toggle(true);
    }

    // End with this to stop the script being enabled.
    public void TurnOff()
    {
        Toggle(false);
    }
}
