using UnityEngine;
using com.raldaRex.dv8.util;
using UnityEngine.Events;

/// <summary>
/// Widens a line over its duration and fades alpha in and out at each end.
/// </summary>
public class TeleportEffect : CachedMB 
{
    public LineRenderer line;

    public float startWidth = 0.01f;
    public float endWidth = 1.5f;

    public float inOutFadeTime = 0.5f;

    public float duration = 3f;
    public bool destroyWhenDone = false;

    private float progressTimer = 0.0f;
    private float currentFXWidth = 0.0f;
    
    private Color tempColour = new Color(1.0f, 1.0f, 1.0f, 1.0f); //Temp Colour object

    void Update()
    {
        // Without destroyWhenDone the timer keeps running, so the width keeps growing past
        // endWidth.
        if(progressTimer > duration && destroyWhenDone)
        {
            Destroy(this.gameObject); //If we've finished the duration, kill the FX
        }
        else if(line)
        {
            progressTimer += Time.deltaTime; //Increment progress over time
            // Width is the grown amount only, without startWidth added: with 0.01 to 1.5 over 3s,
            // at 1.5s it is 0.745.
            currentFXWidth = (endWidth - startWidth) * (progressTimer / duration); //Determine FX width
            line.SetWidth(currentFXWidth, currentFXWidth); //Apply width FX to line renderer

            //Fade in at the start and out at the end
            if(progressTimer < inOutFadeTime)
            {
                // Alpha rises linearly, e.g. 0.25s into a 0.5s fade gives 0.5.
                tempColour.a = progressTimer/inOutFadeTime;
            }
            else if(progressTimer > duration - inOutFadeTime)
            {
                // Alpha falls to zero at duration; past it the value goes negative.
                tempColour.a = 1.0f - ((progressTimer - (duration - inOutFadeTime))/inOutFadeTime);
            }

            line.SetColors(tempColour, tempColour); //Apply Fading/Transparency
        }
        else
        {
            GameUtil.Error("Cannot manipulate effect without a line renderer!"); //Cant update FX, print error    
        }

    }
}
