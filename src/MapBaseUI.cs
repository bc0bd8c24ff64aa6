/*
 * Keeps a UI element over a world point by converting that point to a screen position and then to
 * a position on the nearest Canvas above it. It moves again whenever the game camera reports an
 * update or its zoom changes. It can clamp to the screen edges and scale with zoom. Initialise
 * must run before Update does anything: it finds the canvas, caches the canvas offset and
 * subscribes to camera updates, and OnDestroy unsubscribes.
 */
using UnityEngine;

/// <summary>
/// To be attached to objects that will be drawn on the WorldUI canvas.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class MapBaseUI : MonoBehaviour
{
    [Header("Position Settings")]
    public bool clampToScreen;

    [Header("Scaling Settings")]
    public bool scaleOnZoom;
    [Range(0f, 1f)]
    public float minScale;
    [Range(1f, 2f)]
    public float maxScale;

    protected RectTransform _transform;

    public bool Initialised { get; private set; }

    protected Vector3 _targetPos;

    private Canvas _parentCanvas;
    private RectTransform _canvasTransform;
    private Vector2 _rawTargetPos;
    private Vector2 _screenOffset;
    private float _zoomPercent;

    private void Awake()
    {
        _targetPos = new Vector3();
        _rawTargetPos = new Vector2();
        _transform = GetComponent<RectTransform>();
    }

    public virtual void Initialise()
    {
        Initialised = true;

        // Find the canvas.
        Transform checkTransform = transform;
        Canvas canvas;
        do
        {
            canvas = checkTransform.GetComponent<Canvas>();
            if (canvas == null)
            {
                checkTransform = checkTransform.parent;
            }
            else
            {
                break;
            }
        } while (checkTransform != null);
        _parentCanvas = canvas;
        _canvasTransform = canvas.GetComponent<RectTransform>();

        // Create offset from centered screen coordinates.
        Rect rect = _canvasTransform.rect;
        _screenOffset = new Vector2();
        _screenOffset.x = rect.x;
        _screenOffset.y = rect.y;

        // Set up events.
        com.raldaRex.dv8.game.GameManager.Camera.onCamUpdate += OnWorldCameraUpdate;
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Set the WorldPosition for this object.
    /// We store this coordinates so that we can adjust the position of the object relative to screen if the camera moves.
    /// </summary>
    public void SetWorldPosition(Vector3 pos)
    {
        _targetPos = pos;

        PositionInWorld();
    }

    public void Rotate(float rotation)
    {
        // Sets an absolute world-space rotation about the z axis only, replacing any earlier
        // rotation.
        _transform.eulerAngles = new Vector3(0f, 0f, rotation);
    }

    private void OnWorldCameraUpdate(Camera cam)
    {
        PositionInWorld();
    }

    protected virtual void PositionInWorld()
    {
        Vector3 point = GetScreenPosVec3(_targetPos);
        PositionInWorld(point);
    }

    protected void PositionInWorld(Vector3 screenPos)
    {
        _rawTargetPos.x = screenPos.x;
        _rawTargetPos.y = screenPos.y;

        transform.position = screenPos;
    }

    protected Vector2 GetScreenPosition(Vector3 worldPoint)
    {
        // Only this method applies _screenOffset; GetScreenPosVec3 goes through the canvas
        // conversion instead.
        var screenPoint = RectTransformUtility.WorldToScreenPoint(com.raldaRex.dv8.game.GameManager.Camera.camera, worldPoint);
        screenPoint.x += _screenOffset.x;
        screenPoint.y += _screenOffset.y;
        return screenPoint;
    }

    protected Vector3 GetScreenPosVec3(Vector3 worldPoint)
    {
        var screenPoint = com.raldaRex.dv8.game.GameManager.Camera.camera.WorldToScreenPoint(worldPoint);

        if (clampToScreen)
        {
            var uiSize = _transform.rect;
            // Clamp position to screen boundary.
            if (screenPoint.x < -uiSize.x)
                screenPoint.x = -uiSize.x;
            if (screenPoint.y < -uiSize.y)
                screenPoint.y = -uiSize.y;
            if (screenPoint.x > Screen.width - uiSize.width * 0.5f)
                screenPoint.x = Screen.width -uiSize.width * 0.5f;
            if (screenPoint.y > Screen.height - uiSize.height * 0.5f)
                screenPoint.y = Screen.height - uiSize.height * 0.5f;
        }

        Vector2 localPos;
        // The screen point comes from the game camera, but the conversion onto the canvas uses the
        // canvas's own worldCamera.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasTransform, screenPoint, _parentCanvas.worldCamera, out localPos);
        // Turns the canvas-local point back into world space because the caller assigns it to
        // transform.position.
        return _parentCanvas.transform.TransformPoint(localPos);
    }

    protected virtual void Update()
    {
        if (!Initialised)
            return;

        var zoomPercent = com.raldaRex.dv8.game.GameManager.Camera.ZoomPercent;
        // _zoomPercent starts at 0, so a first zoom of 0 triggers nothing until the zoom changes.
        if (_zoomPercent != zoomPercent)
        {
            UpdateOnZoom(zoomPercent);
        }
    }

    protected virtual void UpdateOnZoom(float zoomPercent)
    {
        _zoomPercent = zoomPercent;

        PositionInWorld();

        if (scaleOnZoom)
        {
            // Higher zoom gives a smaller scale; zoom 0.7 gives 0.3, which minScale 0.5 raises to
            // 0.5. The z scale is left unchanged.
            var scale = Mathf.Clamp(1f- zoomPercent, minScale, maxScale);
            var tempScale = transform.localScale;
            tempScale.x = scale;
            tempScale.y = scale;
            transform.localScale = tempScale;
        }
    }

    protected virtual void OnDestroy()
    {
        // Guards against the camera already being gone during teardown.
        if (com.raldaRex.dv8.game.GameManager.Camera != null)
            com.raldaRex.dv8.game.GameManager.Camera.onCamUpdate -= OnWorldCameraUpdate;
    }
}
