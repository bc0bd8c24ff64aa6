using UnityEngine;
using UnityEngine.UI;

public class ZoneIdController : MonoBehaviour
{
    public Animator mapAnim;
    public Animator zoneAnim;
    public bool wrapValues;
    public bool devZoneEnabled;
    public Button prevButton;
    public Button nextButton;

    private int currentZone;

    protected int firstZone = 1;
    public int numberOfZones = 1;
    public int defaultZone = 1;

    // Use this for initialization
    private void Start()
    {
        // A zone set by the battle dialog before the first frame is kept.
        if (currentZone < firstZone)
            currentZone = defaultZone;
        mapAnim.SetInteger("ZoneID", currentZone);
    }
	
	private void ZoneUpdate()
	{
		// Zones are numbered from 1 here but the battle index is zero-based, so zone 1 maps to
		// index 0.
		InterfaceController.Battle.SetZoneIndex(currentZone - 1);
	}

    public void NextZone()
    {
        // Stays within numberOfZones, wrapping to the first zone only when wrapValues is set.
        if (currentZone < numberOfZones)
            currentZone++;
        else if (wrapValues)
            currentZone = firstZone;

        ZoneUpdate();
    }

    public void PrevZone()
    {
        if (currentZone > firstZone)
            currentZone--;
        else if (wrapValues)
            currentZone = numberOfZones;

        ZoneUpdate();
    }

    public void SetZone(int zoneId)
    {
        currentZone = zoneId;

        ZoneUpdate();
    }
}
