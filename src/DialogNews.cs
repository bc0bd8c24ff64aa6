/*
 * Shows a series of news stories one page at a time, with a page button per story and automatic
 * paging on a timer. SetNews must run before Open: it wraps each story, builds the buttons and
 * starts loading remote images one after another from a queue of story indices. If the first
 * story's image is still queued, Open defers, and it is called again after each load finishes.
 * Open takes effect only once per instance, and clicking a page button stops automatic paging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using _GameUtil = com.raldaRex.dv8.util.GameUtil;

public class DialogNews : DialogBaseUI {

	[Header("General")]
	public Button closeButton;
	public Text titleText;

	[Header("Content")]
	public GameObject contentContainer;
	public Text contentText;

	[Header("Images")]
	public RawImage loadedImage;
	public Image clientImage;
	public Sprite defaultImage;

	[Header("Paging")]
	public float changeInterval;
	public LayoutGroup pageButtonContainer;
	public ButtonToggle prefabPageButton;

	/// <summary>
	/// Makes Open one-shot; once set, later calls return at once.
	/// </summary>
	private bool _hasOpened;
	/// <summary>
	/// Set when Open had to wait for the first story's image; the load coroutine then calls Open
	/// again.
	/// </summary>
	private bool _requestedOpen;

	private List<NewsItem> _stories;
	/// <summary>
	/// Index of the story on screen. It is -1 until the first SetStory, so that call is never
	/// skipped as a repeat.
	/// </summary>
	private int _current;

	private WWW _textureLoader;
	/// <summary>
	/// Queue of indices of stories with url images still to load; the head is the one being
	/// fetched.
	/// </summary>
	private List<int> _textureIndices;
	private Timer _pageChangeTimer;
	private List<ButtonToggle> _pageButtons;

	// ------------------------------------------------------------------------
	private class NewsItem {

		public NewsStoryVO data;

		public Texture texture;
		public Sprite sprite;

		public string content;

		public NewsItem(NewsStoryVO data) {
			this.data = data;

			// The stored text holds literal backslash-n pairs, which become real line breaks here.
			if (data.content != null)
				content = data.content.Replace("\\n", Environment.NewLine);

			// Only local images are looked up as sprites; url images get a texture later from the
			// loader.
			if (!IsExternal)
				sprite = InterfaceController.GetNewsImage(data.imageSource);
		}

		public bool IsExternal {
			get { return data.imageType == "url"; }
		}

		public bool HasTexture {
			get { return texture != null; }
		}

		public bool HasSprite {
			get { return sprite != null; }
		}
	}
	// ------------------------------------------------------------------------
	#region Unity
	void Awake() {
		gameObject.SetActive(false);

		_current = -1;

		UIManager.SetOnClick(closeButton, delegate(Button btn) {
			Close();
		});
	}
	#endregion
	// ---------------------------------------------

	public void SetNews(List<NewsStoryVO> stories) {
		_stories = new List<NewsItem>();
		_textureIndices = new List<int>();
		_pageButtons = new List<ButtonToggle>();

		// Page buttons are made only for two or more stories; with fewer, the button list stays
		// empty and SetStory toggles nothing.
		bool isSinglePage = stories.Count <= 1;

		for (int i = 0; i < stories.Count; i++) {
			NewsItem item = new NewsItem(stories[i]);
			_stories.Add(item);

			if (!isSinglePage)
				CreatePageButton(i);

			if (item.IsExternal)
				_textureIndices.Add(i);
		}

		StartTextureLoad();
	}
	// ---------------------------------------------

	#region External Textures
	private void StartTextureLoad() {
		if (_textureIndices.Count == 0)
			return;

		// Only one image loads at a time; WaitForImageLoad calls back here when it finishes, so
		// the queue drains in order.
		int index = _textureIndices[0];
		string url = _stories[index].data.imageSource;
		_textureLoader = new WWW(url);

		SimpleCoroutine.Start(WaitForImageLoad(_textureLoader));
	}
	// ------------------------------------------------------------------------
	private IEnumerator WaitForImageLoad(WWW www) {
		yield return www;

		int index = _textureIndices[0];
		// A failed load leaves the texture null, and SetStory then falls back to the default
		// sprite, because url stories have no sprite.
		if (www.error == null && www.texture != null) {
			_stories[index].texture = www.texture;
		}

		// The index is removed only after its result is stored, because Open treats index 0 still
		// being in the queue as still loading.
		_textureIndices.RemoveAt(0);

		if (_requestedOpen) {
			_requestedOpen = false;
			Open();
		}

		StartTextureLoad();
	}
	#endregion
	// ---------------------------------------------

	#region Button Listeners
	public override void Open() {
		if (_hasOpened)
			return;

		if (_stories.Count == 0)
			return;

		NewsItem firstStory = _stories[0];
		// Opening waits only for the first story; later url images may still arrive while the
		// dialog is open.
		if (firstStory.IsExternal && _textureIndices.Contains(0)) {
			_requestedOpen = true;
			return;
		}

		SetStory(0);
		_hasOpened = true;

		base.Open();

		if (_stories.Count > 1)
			StartPageTimer();
	}
	// ------------------------------------------------------------------------
	public override void Close() {
		ClearPageTimer();

		base.Close();
	}
	#endregion
	// ---------------------------------------------

	private void SetStory(int index) {
		if (_current == index)
			return;

		_current = index;

		NewsItem item = _stories[index];

		Langify(titleText, item.data.title, true);
		Langify(contentText, item.content, true);

		// Checks the raw content rather than the converted text, so the container is hidden for a
		// story with no body.
		contentContainer.SetActive(!String.IsNullOrEmpty(item.data.content));

		if (item.IsExternal && item.HasTexture) {
			clientImage.gameObject.SetActive(false);
			loadedImage.gameObject.SetActive(true);
			loadedImage.texture = item.texture;
		} else {
			loadedImage.gameObject.SetActive(false);
			clientImage.gameObject.SetActive(true);

			if (item.HasSprite) {
				clientImage.sprite = item.sprite;
			} else {
				clientImage.sprite = defaultImage;
			}
		}

		// Each button is switched on only if it matches the shown index, so exactly one is on.
		for (int i = _pageButtons.Count - 1; i >= 0; i--) {
			_pageButtons[i].Toggle(i == index);
		}
	}
	// ---------------------------------------------

	#region Timer
	private void StartPageTimer() {
		if (_pageChangeTimer == null)
			_pageChangeTimer = new Timer(changeInterval, 1, OnTimerUpdate, TimerType.FIXED);
	}
	// ------------------------------------------------------------------------
	private void ClearPageTimer() {
		if (_pageChangeTimer != null) {
			_pageChangeTimer.Remove();
			_pageChangeTimer = null;
		}
	}
	#endregion
	// ---------------------------------------------

	#region Paging
	private void CreatePageButton(int index) {
		ButtonToggle toggle = GetGridComponent<ButtonToggle>(prefabPageButton, pageButtonContainer);
		_pageButtons.Add(toggle);

		// The active page's on state cannot be clicked; only off-state buttons switch pages.
		toggle.onState.interactable = false;

		UIManager.SetOnClick(toggle.offState, delegate(Button btn) {
			OnPageChange(index);
		});
	}
	// ------------------------------------------------------------------------
	private void OnPageChange(int index) {
		// Every page change, including one from the timer, removes the timer. OnTimerUpdate then
		// creates a new one, while a click leaves none, which ends automatic paging.
		ClearPageTimer();
		SetStory(index);
	}
	#endregion
	// ---------------------------------------------
	
	#region Timer Listener
	private void OnTimerUpdate() {
		// Wraps to the first story: with 3 stories and the third shown, (2 + 1) % 3 gives 0.
		int nextIndex = (_current + 1) % _stories.Count;
		OnPageChange(nextIndex);

		StartPageTimer();
	}
	#endregion
}
