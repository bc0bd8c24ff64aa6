/*
 * An in-game console panel that starts hidden, prints coloured lines into a layout group and runs
 * typed commands. Each line is a copy of a prefab placed under the output and tracked so Clear can
 * destroy it. Submitting trims the input, echoes it in grey, passes it to CmdManager.Evaluate and
 * appends it to a history whose cursor resets to one past the newest entry.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using com.raldaRex.dv8.game;

public class ConsoleWindow : MonoBehaviour
{
	public ConsoleLog logPrefab;
	[Header ("Components")]
	public InputField input;
	public LayoutGroup output;
	public Button closeButton;

	[Header ("Colouring")]
	public Color colourLog;
	public Color colourInfo;
	public Color colourWarning;
	public Color colourError;

	/// <summary>
	/// Holds the Text of each spawned line; Clear destroys their game objects and then empties the
	/// list.
	/// </summary>
	List<Text> _messages;
	List<string> _history;
	int _historyLength;
	/// <summary>
	/// Cursor into _history; a value equal to _historyLength means past the newest entry, shown as
	/// empty input.
	/// </summary>
	int _historyIndex;

	void Awake ()
	{
		this.gameObject.SetActive (false);

		_messages = new List<Text> ();
		_history = new List<string> ();

		UIManager.SetOnClick (closeButton, (Button btn) =>
		{
			Close();
		});
		
		input.text = string.Empty;
		// onEndEdit fires whenever editing ends, so OnSubmit returns early on blank text instead
		// of echoing it.
		input.onEndEdit.AddListener ((string evt) => OnSubmit ());
	}

    public bool IsOpen()
    {
        return gameObject.activeSelf;
    }

	public void Open ()
	{
		this.gameObject.SetActive (true);
		FocusOnInput ();
	}

	public void Close ()
	{
		this.gameObject.SetActive (false);
	}

	public void Clear ()
	{
		for (int i = _messages.Count; i-- > 0;)
		{
			Destroy (_messages [i].gameObject);
		}
		
		_messages.Clear ();
	}
	
	public void Info (string text)
	{
		Add (text, colourInfo);
	}

	public void Log (string text)
	{
		Add (text, colourLog);
	}

	public void Warning (string text)
	{
		Add (text, colourWarning);
	}

	public void Error (string text)
	{
		Add (text, colourError);
	}

	public void Add (string text, Color colour)
	{
		ConsoleLog message = (ConsoleLog)Instantiate (logPrefab);
		message.gameObject.SetActive (true);
		message.name = text;
		// Passing false places the copy by the output group's layout rather than keeping the
		// prefab's world position.
		message.transform.SetParent (output.transform, false);
		
		message.text.color = colour;
		message.text.text = text;
		
		_messages.Add (message.text);
	}

	void OnSubmit ()
	{
		string command = input.text.Trim ();
		if (string.IsNullOrEmpty (command))
			return;

		input.text = string.Empty;

		Add ("> " + command, Color.grey);
		CmdManager.Evaluate (command);
		_history.Add (command);
        _historyLength = _history.Count;
        _historyIndex = _historyLength;

		FocusOnInput ();
	}

	void FocusOnInput ()
	{
	}

	void OnHistoryForward ()
	{
		// With three entries and the cursor at 3, forward stays at 3 and clears the input; from 1
		// it moves to 2 and shows the newest command.
		_historyIndex = Mathf.Min (_historyIndex + 1, _historyLength); // Forward is up, indexes 0 -> _historyLength

		if (_historyIndex < _historyLength)
			input.text = _history [_historyIndex];
		else
			input.text =  string.Empty;
	}

	void OnHistoryBackward ()
	{
		// Clamped at 0, so repeated back presses keep showing the oldest command.
		_historyIndex = Mathf.Max (_historyIndex - 1, 0); // Back is down, indexes _historyLength -> 0
		input.text = _history [_historyIndex];
	}
}
