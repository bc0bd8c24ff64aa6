/*
 * Plays an intro as a timed list of story events, then moves the intro camera and hands control
 * back to the game. StartPlay stores a finish callback, starts the timeline and subscribes to
 * touch-up. Update fires each chapter once its delay has passed. After the last chapter, if
 * destroyAtEnd is set, Update builds a DOTween camera sequence whose completion calls FinishThis.
 */
using UnityEngine;
using DG.Tweening;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

[System.Serializable]
public class StoryEvent : StoryElement
{
    public StoryElement[] subEvents;

    /// <summary>
    /// Hides the base Go, so each sub-element runs StoryElement's Go, which only sends a message.
    /// An empty function name skips the message, but the sub-elements still run.
    /// </summary>
    public void Go()
    {
        if (targetObject != null)
        {
            if (functionName != string.Empty)
                targetObject.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);

            foreach (StoryElement subEv in subEvents)
            {
                subEv.Go();
            }
        }
        else
            Debug.Log("No more chapters");
    }
}

[System.Serializable]
public class StoryElement
{
    public string eventName;
    public GameObject targetObject;
    public string functionName;

    public void Go()
    {
        if (targetObject != null)
        {
            if (functionName != string.Empty)
                targetObject.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
        }
        else
            Debug.Log("No more parts");
    }
}

[RequireComponent (typeof(CanvasGroup))]
public class StoryController : MonoBehaviour {

    public bool tapSkipsToEnd = true;

    public int progress;
    public StoryEvent[] chapter;
    /// <summary>
    /// One delay per chapter, in seconds since the previous chapter fired; it needs at least as
    /// many entries as chapter.
    /// </summary>
    public float[] timings;

    public bool startStory;

    public bool destroyAtEnd;

    private float storyTimer;
    int ind;

    ReturnVoid finish;
    // Use this for initialization
    void Start () {
        GameManager.StartIntroPlaying();
        GameManager.HideIntroUI();

        if (chapter.Length == 0)
        {
            Debug.LogError("No story chapters!");
            Destroy(this);
        }

        DOTween.Init();
    }
    bool skipSection;
    // Update is called once per frame
    void Update () {
        if (startStory)
        {
            if (progress < chapter.Length)
            {
                storyTimer += Time.deltaTime;

                // A tap jumps the timer to this chapter's delay so the chapter fires this frame.
                // With timings 2 and 3, a tap at one second fires chapter 0 at once and chapter 1
                // three seconds later.
                if (skipSection)
                {
                    storyTimer = timings[progress];
                    skipSection = false;
                }

                if (storyTimer >= timings[progress])
                {
                    chapter[progress].Go();
                    progress++;

                    storyTimer = 0f;
                }
            }
            else if (destroyAtEnd)
            {
                GameObject camGO = GameObject.Find("IntroCamera");

                var seq = DOTween.Sequence();

                GameObject introObj = GameObject.Find("Intro");
				GameObject Trooper1 = introObj.transform.Find ("Trooper1").gameObject;
				GameObject Trooper2 = introObj.transform.Find ("Trooper2").gameObject;
				GameObject Trooper3 = introObj.transform.Find ("Trooper3").gameObject;
				Trooper1.SetActive(false);
				Trooper2.SetActive(false);
				Trooper3.SetActive(false);				

                // Because the Inserts start at time 0, the camera moves, rotates and zooms
                // together over 5 seconds. The second step moves to the same position for 7 more
                // seconds, which acts as a hold before FinishThis.
                seq.Append(camGO.transform.DOLocalMove(new Vector3(59.89087f, 36, 59.89087f),5f));

                seq.Insert(0f, camGO.transform.DORotate(new Vector3(33.2066f, 225, 2.040808e-06f), 5f));

                seq.Insert(0f, camGO.GetComponent<Camera>().DOFieldOfView(10f, 5f));

                seq.Append(camGO.transform.DOLocalMove(new Vector3(59.89087f, 36, 59.89087f), 7f).OnComplete(FinishThis));

                seq.Play();

                // Clearing the flag stops the sequence being rebuilt on later frames.
                destroyAtEnd = false;
            }
        }
    }

    public void FinishThis()
    {
        if (finish != null)
            finish();

        GameManager.ShowMainCamera();
        GameManager.StopIntroPlaying();
        GameManager.ShowIntroUI();
        GameManager.HideIntro();
        GameManager.introFinish = true;

        Destroy(gameObject);
        GameManager.TrackAdjustName("intro_end");
    }

    public void StartPlay(ReturnVoid onFinish)
    {
        finish = onFinish;
        startStory = true;

        EasyTouch.On_TouchUp += On_TouchUp;
    }

    #region Finger Gestures
    void On_TouchUp(Gesture gesture)
    {
        if(tapSkipsToEnd)
            skipSection = true;
    }
    #endregion
}
