/*
 * Keeps one of several named objects active at a time. Awake maps each state name to its object,
 * deactivates every one of them, then selects the default state, which falls back to the first
 * entry's name. SelectState deactivates the current state's object and activates the requested
 * one. An unknown name or a repeat of the current state is reported and changes nothing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using com.raldaRex.dv8;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;

public class StateSelector : CachedMB
{
    [Serializable]
    public class StateType
    {
        public string stateName;
        public GameObject gameObject;
    }

    public enum StateChangeStatus
    {
        NON_EXISTENT,
        SAME_STATE,
        SUCCESS
    }

	public StateType[] stateTypes;
	public string defaultState;

    private Dictionary<string, GameObject> _stateLookup;
    private string _currentState;

    public StateChangeStatus SelectState(string name)
    {
        GameObject obj = FindStateObject(name);
        if(obj == null)
        {
            return StateChangeStatus.NON_EXISTENT;
        }
        else if(_currentState == name)
        {
            return StateChangeStatus.SAME_STATE;
        }
        else
        {
            if(!string.IsNullOrEmpty(_currentState))
            {
                GameObject prevObj = FindStateObject(_currentState);
                if(prevObj != null)
                {
                    prevObj.SetActive(false);
                }
            }

            obj.SetActive(true);
            _currentState = name;

            return StateChangeStatus.SUCCESS;
        }
    }

    private GameObject FindStateObject(string name)
    {
        if(_stateLookup.ContainsKey(name))
        {
            return _stateLookup[name];
        }

        return null;
    }

    void Awake()
    {
        _stateLookup = new Dictionary<string, GameObject>();
        // With no entries the lookup stays empty and nothing is selected, so every later
        // SelectState returns NON_EXISTENT.
        if(stateTypes.Length == 0)
        {
            DBG.Error(L.Log("StateSelector::Awake", "No state types have been defined for this component"));
            return;
        }

        for(int i = 0; i < stateTypes.Length; i++)
        {
            StateType st = stateTypes[i];
            // A repeated name overwrites the earlier entry, so only the last object with that name
            // can be selected, though all of them are deactivated.
            _stateLookup[st.stateName] = st.gameObject;
            st.gameObject.SetActive(false);
        }

        if(string.IsNullOrEmpty(defaultState))
        {
            defaultState = stateTypes[0].stateName;
        }

        SelectState(defaultState);

    }
}
