/*
 * Draws a beam from an attacking avatar's muzzle to the effect's target point, with an optional
 * flipbook of line materials. Start reads the attacker and the target point from the
 * EffectParameters on the same object. Update then refreshes both line ends every frame, so the
 * beam follows a moving muzzle.
 */
using UnityEngine;

public class AvatarTesla : CachedMB {

    public Transform targetA;
    public Vector3 targetB;
    public Material[] animatedMaterialList;

    public bool materialAnimates;
    public float timeBetweenFrames;

    LineRenderer line;
    private float animTimer;
    private int currentMaterial;

    void Start () {
        EffectParameters parameters = GetComponent<EffectParameters>();
        line = gameObject.GetComponent("LineRenderer") as LineRenderer;
        com.raldaRex.dv8.util.AttackInfo info = parameters.data as com.raldaRex.dv8.util.AttackInfo;
        
        

        Debug.LogError(info);
        Debug.LogError(info.attacker);
        AvatarObject _boss = info.attacker as AvatarObject;

        // GetMuzzle supplies a Transform, so the start of the line tracks it every frame, while
        // targetB is read only once and stays fixed.
        targetA = _boss.GetMuzzle();
        targetB = GetComponent<EffectParameters>().position;

               

    }
    


    void Update () {
        if (targetA != null)
        {
            line.SetPosition(0, targetA.position);
            line.SetPosition(1, targetB);
        }

        if (materialAnimates && animatedMaterialList.Length >= 1)
        {
            // The frame that swaps does not add deltaTime, so at 60 fps with 0.1 about six updates
            // add time and the next one swaps.
            if (animTimer >= timeBetweenFrames)
            {
                animTimer = 0.0f;

                currentMaterial++;

                // The index wraps to zero, so the materials loop in order.
                if (currentMaterial >= animatedMaterialList.Length)
                {
                    currentMaterial = 0;
                }

                line.sharedMaterial = animatedMaterialList[currentMaterial];
            }
            else
            {
                animTimer += Time.deltaTime;
            }
        }
    }
}
