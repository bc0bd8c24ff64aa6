/*
 * Shows lines on a UI Text one segment at a time and can type each segment out with a blinking
 * cursor. Show resets typing for the current segment. Update moves to the next segment after
 * segmentWait when autoProgress is on, and reveals one more character every typeInterval. Clear
 * stops updates until Show or ShowNext runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextTeletype : MonoBehaviour {
    public float segmentWait = 5f;
    public float typeInterval = 0.1f;
    public string cursorChar = "_";
    public int cursorEveryXChar = 4;

    public Text[] richLine;
    public string[] line;

    public bool useRichTexts;

    public bool autoProgress;
    public bool typeOut;

    Text thisText;

    float segmentTimer;
    int segment;
    int charCount;
    float charTimer;

    bool textCleared;

    void Start () {

        thisText = gameObject.GetComponent<Text>();

        if (thisText == null)
        {
            Debug.LogError("Script requires text component, self destructing");
            Destroy(this);
        }  
        else
        {
            if (useRichTexts)
            {
                // Rich text mode replaces line with the text of each Text component, in order.
                line = new string[richLine.Length];

                int i = 0;
                foreach (Text tx in richLine)
                {
                    line[i] = tx.text;
                    i++;
                }
            }
        }

        Show();
    }
	
	void Update () {
	    if(line.Length > segment && textCleared == false)
        {
            // timer to move between segments
            if (autoProgress)
                segmentTimer += Time.deltaTime;
          
            if (segmentTimer >= segmentWait)
            {
                segmentTimer = 0f;
                segment++;

                Show();
            }

            if (typeOut && line.Length > segment)
            {
                // Timer for text output
                charTimer += Time.deltaTime;

                if(charTimer >= typeInterval)
                {
                    charCount++;
                    charTimer = 0f;
                }

                if (line[segment].Length == 0)
                    thisText.text = string.Empty;
                else if (charCount < line[segment].Length)
                {
                    // Remove keeps the first charCount characters, so the visible part grows by
                    // one character per interval.
                    thisText.text = line[segment].Remove(charCount);
                }
                else
                    thisText.text = line[segment];

                // Add a type in symbol every set amount of characters
                if (line[segment].Length > 0 && charCount % cursorEveryXChar != 0)
                    thisText.text += cursorChar;
            }
        }
	}

    public void SetSegment(int newSeg)
    {
        // Only the index changes here. In typing mode the new segment appears on the next frame;
        // otherwise it appears when Show is called.
        segment = newSeg;
    }

    public void Clear()
    {
        thisText.text = string.Empty;
        textCleared = true;
    }

    public void Show()
    {
        textCleared = false;
        if (line.Length > segment)
        {
            if (typeOut)
                thisText.text = string.Empty;
            else
                thisText.text = line[segment];

            charCount = 0;
        }
    }

    public void ShowNext()
    {
        segment++;
        Show();
    }
}
