/*
 * Each press of the fire key kicks the barrel back along local z by recoil, spawns muzzleFX at the
 * muzzle, then eases the barrel forward each frame.
 */
using UnityEngine;

//Press a key to fire, kicking the barrel back with recoil
public class FireOnKey : MonoBehaviour
{
	public KeyCode keyToFire;
	public float recoil = 1;

	public float recoilSpeed = 0.1f;
	public bool recoilSquared = true;

	float offset;
	float recoilFinishTime;

	float originalRecoil;

	public GameObject muzzleFX;
	public Transform barrel;
	public Transform muzzle;

	Vector3 barrelOrigin;

	void Start()
	{
		barrelOrigin = barrel.localPosition;
		// Kept so each shot restarts from the set speed, since recoilSquared raises recoilSpeed
		// during a kick.
		originalRecoil = recoilSpeed;
	}

	void Update()
	{
		if (Input.GetKeyDown(keyToFire))
		{
			offset = recoil;
			recoilSpeed = originalRecoil;
			if (muzzleFX != null)
			{
				Instantiate(muzzleFX, muzzle.position, muzzle.rotation);
			}
		}

		if (offset > 0)
		{
			barrel.localPosition = new Vector3(barrelOrigin.x, barrelOrigin.y, barrelOrigin.z - offset);
			offset -= recoilSpeed * Time.deltaTime;

			if (recoilSquared)
			{
				recoilSpeed += Time.deltaTime;
			}
		}
	}
}
