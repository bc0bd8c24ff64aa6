using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

/// <summary>
/// One territory on the territory control map. It is placed at the territory's map position, takes
/// its owner's colour, and marks whether the local alliance can attack it, must defend it or has to
/// wait for its cooldown. The object is named after the territory.
/// </summary>
public class Territory : MonoBehaviour {
	[Header("References")]
	public Button button;
	public Image flag;
	public Text nameText;

	[Header("States")]
	public GameObject attackIcon;
	public GameObject defendIcon;
	public GameObject cooldownIcon;

	[HideInInspector]
	public TerritoryDataVO metaData;

	private List<Territory> _connected = new List<Territory>();

	public Button Clickable {
		get { return button; }
	}

	/// <summary>
	/// Game time at which the territory's state next changes on the server: the end of a running
	/// battle, else the end of the cooldown; 0 when nothing is pending.
	/// </summary>
	public int NextRefreshTime {
		get {
			if (metaData.alertMode) {
				return metaData.battleEndTime;
			}

			return metaData.nextBattleTime;
		}
	}

	public bool IsOwned {
		get { return metaData.allianceId == PlayerManager.GetLocalAllianceId(); }
	}

	/// <summary>
	/// The territory waits for its next battle.
	/// </summary>
	public bool IsCoolingDown {
		get { return !metaData.alertMode && metaData.nextBattleTime > GameManager.GetTime(); }
	}

	/// <summary>
	/// The local alliance owns it and it is under attack.
	/// </summary>
	public bool IsDefendable {
		get { return IsOwned && metaData.alertMode; }
	}

	/// <summary>
	/// A battle can be joined here: it is defendable, or it is another alliance's territory next to
	/// one of the local alliance's, not a home base and not cooling down.
	/// </summary>
	public bool IsAttackable {
		get {
			if (IsDefendable) {
				return true;
			}

			if (IsOwned || metaData.isBase || IsCoolingDown) {
				return false;
			}

			foreach (Territory t in _connected) {
				if (t.IsOwned) {
					return true;
				}
			}

			return false;
		}
	}

	public void Create(TerritoryDataVO data) {
		metaData = data;
		name = data.name;

		RectTransform rect = GetComponent<RectTransform>();
		rect.anchoredPosition = new Vector2(data.xPosition, data.yPosition);

		UpdateName();
	}

	/// <summary>
	/// Links this territory with every other one in the list that its data names as connected.
	/// </summary>
	public void Connect(IEnumerable<Territory> territories) {
		foreach (Territory t in territories) {
			if (t == this || _connected.Contains(t)) {
				continue;
			}

			if (metaData.IsConnectedTo(t.metaData.id)) {
				_connected.Add(t);

				if (!t._connected.Contains(this)) {
					t._connected.Add(this);
				}
			}
		}
	}

	public void OnAllConnected() {
		UpdateState();
	}

	public void UpdateState(TerritoryDataVO data) {
		metaData = data;
		name = data.name;

		UpdateState();
	}

	/// <summary>
	/// A territory with no known alliance keeps the flag's prefab colour.
	/// </summary>
	public void UpdateState() {
		AllianceInfo owner = InterfaceController.GetAllainceData(metaData.allianceId);

		if (owner != null) {
			flag.color = owner.colour;
		}

		attackIcon.SetActive(!IsDefendable && IsAttackable);
		defendIcon.SetActive(IsDefendable);
		cooldownIcon.SetActive(IsCoolingDown);

		UpdateName();
	}

	/// <summary>
	/// Neighbours see whether they can be attacked from here, so they are redrawn after a change.
	/// </summary>
	public void UpdateConnected() {
		foreach (Territory t in _connected) {
			t.UpdateState();
		}
	}

	/// <summary>
	/// While cooling down the name is followed by the time left.
	/// </summary>
	public void UpdateName() {
		if (IsCoolingDown) {
			int timeLeft = metaData.nextBattleTime - GameManager.GetTime();
			nameText.text = metaData.name + "\n" + GameUtil.GetTimeLeftText(timeLeft, false);
		} else {
			nameText.text = metaData.name;
		}
	}
}
