/*
 * Drops a unit in from height under a parachute. Deploy lifts the object to y=10 and tweens it
 * back down to where it was over deployDuration, attaches a parachute instance to parentTransform
 * and hides the listed objects. OnFinish runs when the tween completes: it restores the hidden
 * objects, disposes of the parachute, spawns a landing effect and tells the traveller its teleport
 * is complete. Awake hides the listed objects, and Start shows them again unless Deploy has
 * already run, so a unit that is placed without deploying appears normally.
 */
using UnityEngine;
using com.raldaRex.dv8.util;

public class UnitParachute : MonoBehaviour {

    public LeanTweenType tweenType = LeanTweenType.easeOutQuad;
    public GameObject[] hideDuringDeploy;
    public GameObject parachutePrefab;
    public Transform parentTransform;
    public float deployDuration = 2.0f;
    public bool hideUnitUntilLand;
    public GameObject landingEffect;
    public string breakAnim;
    /// <summary>
    /// This name is passed to SetStartAnimation during the drop, and it is replaced by
    /// ParachuteAttachment.animName when the body has an attachment.
    /// </summary>
    public string animation = "Hanging";

    /// <summary>
    /// When set, the parachute is detached before its break animation plays, so it no longer moves
    /// with the unit.
    /// </summary>
    public bool unparentObject;

    Vector3 startPosition;
    GameObject parachuteObject;
    /// <summary>
    /// Holds the traveller's active state from before it was hidden, and is restored on landing.
    /// </summary>
    bool wasActive;
    TravellingObject traveller;
    /// <summary>
    /// Deploy sets this flag so that Start, if it runs later on a freshly created object, does not
    /// show the hidden objects again.
    /// </summary>
    bool overrideHideObjects;

    /// <summary>
    /// objectToDeploy may be null, in which case the inspector values are kept.
    /// </summary>
    public void Deploy(TravellingObject objectToDeploy = null)
    {
        
        // The landing point is wherever the object is when Deploy is called.
        startPosition = transform.position;

        overrideHideObjects = true;

        AvatarObject avatarObject = objectToDeploy as AvatarObject;
        

        // Avatars take their attach point, hidden objects and animation from the
        // ParachuteAttachment on their body, while other travellers keep the inspector values.
        if (avatarObject != null)
        {
            GameObject body = avatarObject.GetBody();
            ParachuteAttachment attachPoint = body.GetComponent<ParachuteAttachment>();

            if (attachPoint != null)
            {
                parentTransform = attachPoint.parentTransform;
                hideDuringDeploy = attachPoint.hideDuringDeploy;
                animation = attachPoint.animName;
            }
        }


        foreach (GameObject hide in hideDuringDeploy)
        {
            if (hide != null)
            {
                hide.SetActive(false);
            }
        }

        if (objectToDeploy != null)
        {
            traveller = objectToDeploy;            
                
            

        }


        // Only Y changes: a unit at (3,0,7) starts at (3,10,7) and eases down to (3,0,7), and a
        // unit already above 10 would move upward instead.
        Vector3 startUpPosition = transform.position;
        startUpPosition.y = 10.0f;
        transform.position = startUpPosition;

        SimpleTween tween = new SimpleTween();

        tween.whileAlive = gameObject;
        tween.onComplete = OnFinish;
        tween.easeType = tweenType;
        tween.Run(deployDuration, startUpPosition, startPosition, (Vector3 value) =>
        {
            transform.position = value;

        });



        // The instance is parented and its local transform reset, so it sits exactly on
        // parentTransform with that transform's rotation.
        parachuteObject = GameObject.Instantiate(parachutePrefab);
        parachuteObject.transform.position = parentTransform.position;
        parachuteObject.transform.parent = parentTransform;
        parachuteObject.transform.localPosition = new Vector3(0, 0, 0);
        parachuteObject.transform.localRotation = Quaternion.identity;



        // From here on, traveller is the TravellingObject on this object, not the one that was
        // passed in.
        traveller = GetComponent<TravellingObject>();
            

        if (traveller != null)
        {
            traveller.SetStartAnimation(animation);
        }


        // The unit is hidden for the whole descent, and its previous active state is kept in
        // wasActive.
        if (hideUnitUntilLand && traveller != null)
        {
            wasActive = traveller.IsActive();
            traveller.SetActive(false);
        }


    }

    /// <summary>
    /// Serves as the completion callback of the sinking-parachute tween.
    /// </summary>
    void RemoveParachute()
    {
        if (parachuteObject != null)
        {
            Destroy(parachuteObject);
            parachuteObject = null;
        }
    }

    /// <summary>
    /// The objects are hidden this early so they are not seen before Deploy or Start decides what
    /// to show.
    /// </summary>
    void Awake()
    {
        foreach (GameObject hide in hideDuringDeploy)
        {
            if (hide != null)
            {
                hide.SetActive(false);
            }
        }
    }

    void Start () {

        // Without a deploy, the objects are shown again and the shadow is refreshed.
        if (!overrideHideObjects)
        {

            foreach (GameObject hide in hideDuringDeploy)
            {
                if (hide != null)
                {
                    hide.SetActive(true);
                }
            }

            if (traveller == null)
            {
                traveller = GetComponent<TravellingObject>();
            }

            if (traveller != null)
            {
                traveller.UpdateShadowVisible();
            }

        }


  
    }

    void OnFinish()
    {


        
        foreach (GameObject hide in hideDuringDeploy)
        {
            if (hide != null)
            {
                hide.SetActive(true);
            }
        }



        if (traveller != null)
        {
            traveller.UpdateShadowVisible();
        }

        // The parachute is disposed of in one of three ways: with breakAnim set and an Animation
        // present, the clip plays and destruction follows later. With breakAnim set but no
        // Animation, it is destroyed at once. With no breakAnim, it sinks 5 units over
        // deployDuration and is then removed.
        if (parachuteObject != null)
        {
            if (!string.IsNullOrEmpty(breakAnim))
            {
                Animation anim = parachuteObject.GetComponent<Animation>();

                if (unparentObject)
                {
                    parachuteObject.transform.parent = null;
                }

                if (anim != null)
                {
                    
                    // A 1.5 second clip leads to destruction 3.5 seconds later.
                    float delay = anim.GetClip(breakAnim).length;
                    anim.Play(breakAnim);

                    new Timer(delay + 2, 1, () =>
                    {
                        // The object is checked again when the timer fires, since it may already
                        // have been destroyed.
                        if (parachuteObject != null)
                        {
                            Destroy(parachuteObject);
                        }


                    }, TimerType.FIXED);                    

                }
                else
                {
                    Debug.LogError("[UnitParachute::OnFinish] No Animation component found for Parachute Object!");
                    Destroy(parachuteObject);

                }
                                    
            }
            else
            {
                parachuteObject.transform.parent = parachuteObject.transform;
                Vector3 currentPosition = parachuteObject.transform.position;
                Vector3 endPosition = currentPosition - new Vector3(0.0f, 5.0f, 0.0f);

                SimpleTween tween = new SimpleTween();

                tween.whileAlive = parachuteObject;
                tween.onComplete = RemoveParachute;

                tween.easeType = LeanTweenType.easeOutQuad;
                tween.Run(deployDuration, currentPosition, endPosition, (Vector3 value) =>
                {
                    if (parachuteObject != null)
                    {
                        parachuteObject.transform.position = value;
                    }
         
                });




            }
        }



        // The effect spawns at the traveller's world position when there is a traveller, and
        // otherwise at this transform.
        if (landingEffect != null)
        {
            Instantiate(landingEffect, traveller != null ? traveller.GetWorldPos() : transform.position, Quaternion.identity);
        }

        if (traveller == null)
        {
            return;
        }



        // The action type is set from the death state before HandleTeleportComplete is called.
        if (traveller.IsDead(false))
        {
            traveller.ActionType = "Die";
            traveller.HandleTeleportComplete();
        }
        else
        {
            traveller.ActionType = "Idle";
            traveller.HandleTeleportComplete();
        }


        // The traveller's visibility is restored to the state it had before Deploy hid it.
        if (hideUnitUntilLand)
        {
            traveller.SetActive(wasActive);
        }

    }


}
