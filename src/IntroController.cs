/*
 * Holds speeds and scene references for an intro. NextStage only increments a stage counter, which
 * Awake resets to zero. Update has an empty body.
 */
using UnityEngine;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;

public class IntroController : MonoBehaviour
{
	public float fireMoveSpeed = 0.5f;
	public float dragonMoveSpeed = 0.5f;
	public float dragonRotateSpeed = 0.5f;
	public ParticleSystem introImage0;
	public ParticleSystem introImage1;
	public ParticleSystem introImage2;
	
	
	public Transform fireTransform;
	public float fireNewY;

	public ParticleSystem smokeFX;
	public ParticleSystem fireFX;
	public Transform dragon;

	int stage;
	int playedStage;
	bool moveFireIn;
	bool moveOut;

	float translateFire;
	
	public void NextStage()
	{
		stage++;
	}
	
	void Awake()
	{
		stage = 0;
	}

	private void Update()
	{ 
	
	}
}
