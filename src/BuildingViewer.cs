/*
 * Drives a test scene for one building: OnGUI buttons move bldg through its BuildingState values,
 * and sliders set build and repair progress, which Update pushes to the building by SendMessage
 * every frame. A toggle forces the building's damaged look. Update also checks once whether the
 * building is a turret, trap or upgradable object and caches it, which makes the Shoot, Activate
 * or UPGRADE button appear. The extension class makes a turret fire one attack at target through
 * ActionManager.
 */
using UnityEngine;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using System.Collections.Generic;

public class BuildingViewer : MonoBehaviour {
	public RepairableObject bldg;
	public UnitObject target;

	public float buildCompletion;
	public float repairCompletion = 1.0f;

	bool damageToggle;

	/// <summary>
	/// Typed views of bldg: Update fills tur, trp and upgradable once, OnGUI sets ftry on every
	/// pass, and each stays null until then.
	/// </summary>
	TurretObject tur;
	FactoryObject ftry;
	TrapObject trp;
	UpgradableObject upgradable;
	/// <summary>
	/// Index into upgradable.upgrades of the part set now shown; it starts at 0, matching the set
	/// that Update activates.
	/// </summary>
	int upgradableLevel;

	// Use this for initialization
	void Start () {
		if (!bldg)
		{
			Debug.LogError("No Building defined!");
			// Destroy runs at the end of the frame and removes only this component, so the
			// settings below are still registered.
			Destroy(this);
		}
		else
		{
			bldg.SetState(BuildingState.Building);
		}

		SettingsManager.Add("Sound", "Effects", 1, 0, 1, 10);
		SettingsManager.Add("Sound", "Music", 1, 0, 1, 10);
	}
	
	// Update is called once per frame
	void Update () {
		if (bldg)
		{
			// Sent every frame, so the slider values reach the building even after a button
			// changes its state.
			bldg.SendMessage("SetConstructCompletion", buildCompletion);
			bldg.SendMessage("SetRepairCompletion", repairCompletion);

			if (bldg is TurretObject && tur == null)
			{
                tur = bldg as TurretObject;
                Debug.Log("Turret assigned");
            }

            if (bldg is TrapObject && trp == null)
            {
                trp = bldg as TrapObject;
                Debug.Log("Trap assigned");
            }

            // The null check makes this run on one frame only, so the first upgrade's parts are
            // switched on just once.
            if (bldg is UpgradableObject && upgradable == null)
            {
                upgradable = bldg as UpgradableObject;
                Debug.Log("UpgradableGridObject assigned");

                ActiveSet(upgradable.upgrades[0].part, true);
            }
        }
	}

	void OnGUI ()
	{
		if (bldg)
		{
            if (GUI.Button(new Rect(10, 10, 200, 50), "Building"))
            {
				bldg.SetState(BuildingState.Building);
                
            }

			if (GUI.Button(new Rect(10, 70, 200, 50), "Completed"))
			{
				bldg.SetState(BuildingState.Completed);
			}

			if (GUI.Button (new Rect (10, 130, 200, 50), "Destroyed")) 
			{
				bldg.SetState(BuildingState.Destroyed);
				bldg.ShowDeathFX(1.0f);
			}

			if (GUI.Button(new Rect(10, 190, 200, 50), "Repairing"))
			{
				bldg.SetState(BuildingState.Repairing);
			}

			if (GUI.Button(new Rect(10, 250, 200, 50), "Working"))
			{
				bldg.SetState(BuildingState.Working);
			}

            if (bldg is FactoryObject)
            {
                ftry = bldg as FactoryObject;
                if (GUI.Button(new Rect(10, 310, 200, 50), "Collect"))
                {
                    ftry.SetState(BuildingState.Working);
                    ftry.DoCollectFX(string.Empty, 0);
                }
            }

			GUILayout.BeginArea(new Rect(Screen.width * 0.5f + 10, 10, Screen.width * 0.5f - 40, 300));
			GUILayout.Label("Building completion: " + buildCompletion, GUILayout.Width(200));
			buildCompletion = GUILayout.HorizontalSlider(buildCompletion, 0.0f, 1.0f);
			GUILayout.Label("Repair completion: " + repairCompletion, GUILayout.Width(200));
			// Min and max are passed in reverse, so the slider reads 1 at its left end and 0 at
			// its right.
			repairCompletion = GUILayout.HorizontalSlider(repairCompletion, 1.0f, 0.0f);


			GUILayout.BeginHorizontal();
			damageToggle = GUILayout.Toggle(damageToggle, " DAMAGED");
			// Writes the property only when the toggle changes, not on every GUI event.
			if (damageToggle != bldg.ForceDamageState)
			{
				bldg.ForceDamageState = damageToggle;
			}

            if (tur && GUILayout.Button("Shoot"))
            {
                TurretShoot();
            }

            if (trp && GUILayout.Button("Activate"))
            {
                trp.DoAttackFX();
            }

            // The label names the level a click reaches: at upgradableLevel 0 it reads "Level 1",
            // and a click hides the upgrades[0] parts and shows the upgrades[1] parts, so upgrades
            // needs an entry at each new index.
            int upgradeLevelUpper = upgradableLevel + 1;
            if (upgradable && GUILayout.Button("UPGRADE (Level "+ upgradeLevelUpper + ")"))
            {
                ActiveSet(upgradable.upgrades[upgradableLevel].part, false);
                upgradableLevel++;
                ActiveSet(upgradable.upgrades[upgradableLevel].part, true);
            }

			GUILayout.EndHorizontal();

			GUILayout.EndArea();

			GUILayout.BeginArea(new Rect(10, Screen.height * 0.75f, Screen.width * 0.2f - 20, Screen.height * 0.2f));
			if (GUILayout.Button("Rotate Clockwise"))
			{
				bldg.transform.Rotate(0.0f, 90.0f, 0.0f);
			}

			if (GUILayout.Button("Rotate Anti-Clockwise"))
			{
				bldg.transform.Rotate(0.0f, -90.0f, 0.0f);
			}
			GUILayout.EndArea();
		}
	}

    void TurretShoot()
    {
        tur.ShootAt(target);
        Debug.Log("FIRE!");
    }

    void ActiveSet(GameObject[] objArray, bool showing)
    {
        foreach (GameObject item in objArray)
        {
            item.SetActive(showing);
        }
    }
}

public static class BuildingViewerExtensionMethods
{
    public static void ShootAt(this TurretObject turret, GridObject target)
    {
        // Builds one attack target with damage 1, puts the viewer's target on the first entry of
        // the returned list, then fires the turret with that entry and the list.
        AttackTargetVO attackTarget = new AttackTargetVO();
        attackTarget.damage = 1;
        List<AttackInfo> infoList = ActionManager.GetAttackInfoList(new AttackTargetVO[] { attackTarget }, turret);
        infoList[0].target = target;
        turret.ShootAt(infoList[0], infoList);
    }
}
