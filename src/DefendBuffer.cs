using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

/// <summary>
/// Panel opened on a spawn pad for deploying defenders. When no more units fit, the population
/// text flashes red for flashDuration seconds.
/// </summary>
public class DefendBuffer : MonoBehaviour
{
	[Header("References")]
	public Text popText;

	[Header("Settings")]
	public Color flashColor = Color.red;
	public float flashDuration = 1f;

	private Timer _flashTimer;
	private Color _popColor;

	public bool IsOpen()
	{
		return gameObject.activeSelf;
	}

	/// <summary>
	/// The scenario may keep the panel shut.
	/// </summary>
	public void Open(SpawnPadObject spawnPad)
	{
		if (!ScenarioManager.CanOpenDefendBuffer())
		{
			return;
		}

		gameObject.SetActive(true);
	}

	/// <summary>
	/// Without forceClose the scenario may keep the panel open.
	/// </summary>
	public void Close(bool forceClose = false)
	{
		if (forceClose || ScenarioManager.CanCloseDefendBuffer())
		{
			gameObject.SetActive(false);
		}
	}

	public void FlashPopText()
	{
		if (popText == null)
		{
			return;
		}

		// A flash already running keeps the original colour it saved.
		if (_flashTimer == null)
		{
			_popColor = popText.color;
		}
		else
		{
			_flashTimer.Remove();
		}

		popText.color = flashColor;
		_flashTimer = new Timer(flashDuration, 1, () =>
		{
			popText.color = _popColor;
			_flashTimer = null;
		});
	}

	void Awake()
	{
		gameObject.SetActive(false);
	}
}
