/*
 * Draws a beam from an attacking turret's muzzle to the effect's target point, with an optional
 * flipbook of line materials. Start reads the attacker and the target point from the
 * EffectParameters on the same object. Update then keeps the line ends current and swaps materials
 * on a timer.
 */
using UnityEngine;

public class SelreliaTesla : CachedMB {

    public Transform targetA;
    public Vector3 targetB;


    public Material [] animatedMaterialList;

    public bool materialAnimates;
    public float timeBetweenFrames;

    LineRenderer line;
    private float animTimer;
    private int currentMaterial;

    void Start () {

        EffectParameters parameters = GetComponent<EffectParameters>();
        line = gameObject.GetComponent("LineRenderer") as LineRenderer;

        com.raldaRex.dv8.util.AttackInfo info = parameters.data as com.raldaRex.dv8.util.AttackInfo;

        TurretObject _enemy = info.attacker as TurretObject;

        // Each muzzle is assigned in turn, so targetA ends up as the last entry. With an empty
        // list, targetA keeps its inspector value.
        for (int i = 0; i < _enemy.muzzleList.Length; i++) {

            targetA = _enemy.muzzleList[i];

        }
        

        // The target point is read once, so the far end of the line stays fixed.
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
            // The swapping update does not add deltaTime, so one swap takes one update more than
            // timeBetweenFrames alone suggests.
            if (animTimer >= timeBetweenFrames)
            {
                animTimer = 0.0f;

                currentMaterial++;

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
