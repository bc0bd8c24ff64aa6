/*
 * Switches between a high-quality set and a low-quality set of GameObjects and Behaviours
 * according to the highSpec setting. Awake subscribes to setting events, and both Awake and Start
 * call Refresh. A loaded event forces a refresh, while a changed event refreshes normally. Until
 * settings have loaded, Refresh hides both sets.
 */
using UnityEngine;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;


public class QualityControl : CachedMB
{
    [Header("High Quality Only")]
    public GameObject[] highGameObjects;
    public Behaviour[] highComponents;

    [Header("Low Quality Only")]
    public GameObject[] lowGameObjects;
    public Behaviour[] lowComponents;

    void OnDestroy()
    {
        EventManager.event_SettingChanged -= OnSettingChanged;
        EventManager.event_SettingLoaded -= OnSettingLoaded;
    }

    void Start()
    {

        // Start repeats the refresh from Awake, so the sets are checked again once every object in
        // the scene has woken.
        Refresh();
    }

    void Awake()
    {
        EventManager.event_SettingChanged += OnSettingChanged;
        EventManager.event_SettingLoaded += OnSettingLoaded;

        Refresh();
    }

    void OnSettingLoaded(string setting)
    {
        if (setting == "highSpec")
        {
            // The load event passes true to skip the HasLoaded check, so the sets are shown even
            // if the manager has not yet reported itself loaded.
            Refresh(true);
        }
    }

    void OnSettingChanged(string setting)
    {
        if (setting == "highSpec")
        {
            Refresh();
        }
    }

    public void Refresh(bool forceRefresh = false)
    {
        // Turning both sets off avoids showing the wrong quality set before the highSpec value is
        // known.
        if (!forceRefresh && !SettingsManager.HasLoaded())
        {
            // haven't finished loading settings so we don't know if highSpec is true/false yet
            // just setting both halves of object to inactive in the meantime

            SetLowOn(false);
            SetHighOn(false);
            return;
        }

        if (SettingsManager.GetBool("highSpec"))
        {
            SetHighOn(true);
            SetLowOn(false);
        }
        else
        {
            SetHighOn(false);
            SetLowOn(true);
        }
    }

    void SetLowOn(bool isOn)
    {
        foreach (Behaviour behaviour in lowComponents)
        {
            behaviour.enabled = isOn;
        }
        foreach (GameObject go in lowGameObjects)
        {
            go.SetActive(isOn);
        }
    }
    void SetHighOn(bool isOn)
    {
        foreach (Behaviour behaviour in highComponents)
        {
            behaviour.enabled = isOn;
        }
        foreach (GameObject go in highGameObjects)
        {
            go.SetActive(isOn);
        }
    }
}
