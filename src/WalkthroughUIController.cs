/*
 * Shows walkthrough guidance on a canvas: advisor panels with text, pointers aimed at UI, grid
 * objects or world points, and map indicators. Awake turns each inspector list into a lookup keyed
 * by lowercased object name, and creates the left and right advisors. Later calls pick a prefab or
 * sprite by name and fall back to the lowercased default when the name is empty or unknown. At
 * most one advisor is current, and its close callback fires once when the advisor is removed.
 * Created pointers are tracked so they can be hidden, shown or removed together.
 */
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[RequireComponent(typeof(Canvas))]
public class WalkthroughUIController : MonoBehaviour
{
    [Header("Advisors")]
    public Advisor leftAdvisor;
    public Advisor rightAdvisor;
    public List<Advisor> altAdvisors;
    public string defaultAdvisorName;
    public List<Sprite> advisorImages;

    [Header("Pointers")]
    public string defaultPointerName;
    public List<Pointer> pointerList;

    [Header("MapIndicator")]
    public Canvas mapIndicator;
    public string defaultIndicatorName;
    public List<Image> indicatorImages;

    // Runtime Use
    private Canvas _canvas;
    private Advisor _leftAdvisor;
    private Advisor _rightAdvisor;
    private Advisor _currentAdvisor;

    private ReturnVoid _adivsorCloseCallback;
    private Dictionary<string, Advisor> _advisorList;
    private Dictionary<string, Sprite> _advisorImages;

    private List<Pointer> _currentPointers;
    private Dictionary<string, Pointer> _pointers;
    private Dictionary<string, Image> _indicators;

    private void Awake()
    {
        _canvas = GetComponent<Canvas>();

        defaultAdvisorName = defaultAdvisorName.ToLower();
        defaultPointerName = defaultPointerName.ToLower();
        defaultIndicatorName = defaultIndicatorName.ToLower();

        _advisorList = new Dictionary<string, Advisor>();
        string key;

        // Dictionary.Add throws on duplicate keys, so names in each list must differ even when
        // case is ignored, e.g. "Arrow" and "arrow" collide.
        foreach (Advisor adv in altAdvisors)
        {
            key = adv.name.ToLower();
            _advisorList.Add(key, adv);
        }

        _advisorImages = new Dictionary<string, Sprite>();

        foreach (Sprite img in advisorImages)
        {
            key = img.name.ToLower();
            _advisorImages.Add(key, img);
        }

        // A left advisor is required, and the right one is optional; these instances are reused,
        // whereas named alternate advisors are cloned anew on every call.
        _leftAdvisor = Instantiate(leftAdvisor);
        _leftAdvisor.transform.SetParent(transform, false);

        if (rightAdvisor != null)
        {
            _rightAdvisor = Instantiate(rightAdvisor);
            _rightAdvisor.transform.SetParent(transform, false);
        }

        _currentPointers = new List<Pointer>();
        _pointers = new Dictionary<string, Pointer>();
        foreach (Pointer point in pointerList)
        {
            key = point.name.ToLower();
            _pointers.Add(key, point);
        }

        _indicators = new Dictionary<string, Image>();
        foreach (Image im in indicatorImages)
        {
            key = im.name.ToLower();
            _indicators.Add(key, im);
        }

        // A scenario CLEAR_MAP_ITEMS event removes this controller's pointers and the UIManager
        // map pointer.
        EventManager.event_ScenarioEvent += delegate (string id, object data)
        {
            if (id == EventManager.CLEAR_MAP_ITEMS)
            {
                RemoveAllPointers();
                UIManager.RemoveMapPointer();
            }
        };
    }

    public bool IsAdvisorShowing { get { return _currentAdvisor != null; } }

    #region Advisor

    public void ShowAdvisor(string text, string advisorName, ReturnVoid onCloseCallback = null)
    {
        if (advisorName != null)
            advisorName = advisorName.ToLower();

        // An empty or unknown advisor name falls back to the left advisor, and the same name is
        // then tried as a sprite name.
        if (string.IsNullOrEmpty(advisorName) || !_advisorList.ContainsKey(advisorName))
        {
            ShowAdvisor(UIManager.AdvisorSide.Left, text, advisorName, onCloseCallback);
            return;
        }

        // Closing the previous advisor first fires its callback before the new one is stored.
        RemoveAdvisor(true);
        _adivsorCloseCallback = onCloseCallback;

        Advisor showing_advisor = _advisorList[advisorName];
        Advisor advisor = Instantiate(showing_advisor);

        advisor.transform.SetParent(transform, false);

        ShowAdvisor(advisor, text);
    }

    public void ShowAdvisor(UIManager.AdvisorSide side, string text, string spriteName, ReturnVoid onCloseCallback = null)
    {
        RemoveAdvisor(true);
        _adivsorCloseCallback = onCloseCallback;

        Advisor advisor = null;

        switch (side)
        {
            case UIManager.AdvisorSide.Left:
                advisor = _leftAdvisor;
                break;
            case UIManager.AdvisorSide.Right:
                // With no right advisor prefab, the right side reuses the left advisor.
                advisor = _rightAdvisor == null ? _leftAdvisor : _rightAdvisor;
                break;
            // Other sides return with the previous advisor already removed and the new callback
            // stored.
            default:
                return;
        }

        if (spriteName != null)
            spriteName = spriteName.ToLower();

        if (string.IsNullOrEmpty(spriteName) || !_advisorImages.ContainsKey(spriteName))
        {
            spriteName = defaultAdvisorName;
        }

        // The default name must be among the advisor images, otherwise this lookup throws.
        Sprite sprite = _advisorImages[spriteName];
        advisor.image.sprite = sprite;
        ShowAdvisor(advisor, text);
    }

    private void ShowAdvisor(Advisor advisor, string text)
    {
        _currentAdvisor = advisor;
        advisor.Open(text);

        UIManager.SetToken(advisor.gameObject, "GameAdvisor");
    }

    public void RemoveAdvisor(bool instant = false)
    {
        if (_currentAdvisor == null)
            return;

        _currentAdvisor.Close(instant);
        _currentAdvisor = null;

        if (_adivsorCloseCallback != null)
        {
            // The field is cleared before the call, so a callback that opens another advisor keeps
            // its new callback.
            ReturnVoid callback = _adivsorCloseCallback;
            _adivsorCloseCallback = null;
            callback();
        }
    }

    public void SetAdvisorCloseCallback(ReturnVoid callback) { _adivsorCloseCallback = callback; }
    #endregion

    #region Pointers
    public Pointer AddUIPointer(RectTransform target, Vector2 offset, string image = null, float rotation = 0)
    {
        Pointer pointer = AddPointer(image, rotation);
        pointer.name = "GamePointer > " + target.name;
        pointer.PointAtUI(target, offset, _canvas.scaleFactor);
        return pointer;
    }

    public Pointer AddObjectPointer(GridObject target, float yValue, string image = null, float rotation = 0)
    {
        Pointer pointer = AddPointer(image, rotation);
        pointer.name = "GamePointer > " + target.name;
        pointer.PointAtObject(target, yValue);
        return pointer;
    }

    public Pointer AddWorldPointer(Vector3 position, string image = null, float rotation = 0)
    {
        Pointer pointer = AddPointer(image, rotation);
        pointer.name = "GamePointer > " + position;
        pointer.PointAtWorld(position);
        return pointer;
    }

    private Pointer AddPointer(string image, float rotation = 0)
    {
        if (image != null)
            image = image.ToLower();

        // An unknown or empty image uses the default pointer, which must be in pointerList.
        if (string.IsNullOrEmpty(image) || !_pointers.ContainsKey(image))
        {
            image = defaultPointerName;
        }

        Pointer point = _pointers[image];
        Pointer pointer = Instantiate(point);
        _currentPointers.Add(pointer);

        // Passing false keeps the prefab's local layout under the canvas rather than its world
        // position.
        pointer.transform.SetParent(transform, false);
        pointer.Rotate(rotation);

        UIManager.SetToken(pointer.gameObject, "GamePointer");

        return pointer;
    }

    public void RemovePointer(Pointer pointer)
    {
        int size = _currentPointers.Count;
        // Walking backwards lets RemoveAt run without skipping entries; null entries are pruned on
        // the way.
        while (size-- > 0)
        {
            Pointer point = _currentPointers[size];

            if (point == null)
            {
                _currentPointers.RemoveAt(size);
            }
            else if (point == pointer)
            {
                _currentPointers.RemoveAt(size);
                Destroy(point.gameObject);
            }
        }
    }

    public void RemoveAllPointers()
    {
        int size = _currentPointers.Count;
        while (size-- > 0)
        {
            Pointer point = _currentPointers[size];
            if (point != null)
                Destroy(point.gameObject);
        }

        // Cleared after the loop, so entries already destroyed elsewhere are dropped too.
        _currentPointers.Clear();
    }

    public void TogglePointerVisibility(bool isVisible)
    {
        int size = _currentPointers.Count;
        while (size-- > 0)
        {
            Pointer point = _currentPointers[size];
            // Pointers destroyed elsewhere compare equal to null and are dropped from the list
            // here.
            if (point == null)
            {
                _currentPointers.RemoveAt(size);
            }
            else
            {
                if (isVisible)
                    point.Show();
                else
                    point.Hide();
            }
        }
    }
    #endregion

    #region Map Indicators
    public GameObject CreateMapIndicator(Vector3 position, string image)
    {
        if (image != null)
            image = image.ToLower();

        if (string.IsNullOrEmpty(image) || !_indicators.ContainsKey(image))
        {
            image = defaultIndicatorName;
        }

        // The indicator canvas is not parented or tracked here; the caller owns the returned
        // object.
        Canvas screenPoint = Instantiate(mapIndicator);
        screenPoint.transform.position = position;

        Image img = _indicators[image];
        Image pointImg = Instantiate(img);
        pointImg.transform.SetParent(screenPoint.transform, false);

        return screenPoint.gameObject;
    }
    #endregion
}
