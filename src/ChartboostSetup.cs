using UnityEngine;

public class ChartboostSetup : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Android initialisation that runs once when this component starts.
		Prime31.ChartboostAndroid.init ("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE", true);
	}
}
