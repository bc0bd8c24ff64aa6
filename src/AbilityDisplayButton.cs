/*
 * Drives a UI button for one ability through three looks, enabled, on cooldown and disabled, based
 * on the player's ability data. Initialise must run before the other methods, because it adds the
 * ButtonToggle that Focus and every state method use. Reset picks a state from IsEnabledForUse and
 * GetTimeLeft. While on cooldown, Update refreshes the skip cost, its colour and the radial fill
 * each frame, and it switches back to the enabled state once the time left reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;

public class AbilityDisplayButton : MonoBehaviour {

    [Header("Buttons")]
    public Button useButton;
    public Button skipButton;

    [Header("Components")]
    public Text nameText;
    public Text costText;
    public Image resourceIcon;
    public Image cooldownDisplay;
    public Image abilityIcon;
    public Image cancelIcon;

    [HideInInspector] public AbilityVO coreData;
    [HideInInspector] public PlayerAbilityVO playerData;

    private ButtonToggle _buttonToggle;
    private bool _isCooldownActive;

    public void Initialise(AbilityVO coreData, PlayerAbilityVO playerData)
    {
        this.coreData = coreData;
        this.playerData = playerData;

        // setup the button toggle
        _buttonToggle = gameObject.AddComponent<ButtonToggle>();
        // The use button is the toggle's on state and the skip button its off state, so
        // Toggle(true) shows use and Toggle(false) shows skip.
        _buttonToggle.onState = useButton;
        _buttonToggle.offState = skipButton;

        ShowCancel(false);
        
        if (nameText != null)
        {
            nameText.text = coreData.GetName();
        }
    }

    /// <summary>
    /// Swaps the ability icon for the cancel icon, so exactly one of the two is active after the
    /// call.
    /// </summary>
    public void ShowCancel(bool isShowing)
    {
        abilityIcon.gameObject.SetActive(!isShowing);
        cancelIcon.gameObject.SetActive(isShowing);
    }

    /// <summary>
    /// An unfocused button is made non-interactable; refocusing calls RestoreInteractable instead
    /// of setting a fixed value.
    /// </summary>
    public void Focus(bool onThis)
    {
        if (onThis)
        {
            _buttonToggle.RestoreInteractable();
        }
        else
        {
            _buttonToggle.SetInteractable(false, false);
        }
    }

    /// <summary>
    /// Disabled wins if the player cannot use the ability; otherwise any time left above zero means
    /// cooldown, else enabled.
    /// </summary>
    public void Reset()
    {
        if (playerData.IsEnabledForUse())
        {
            // ability is enabled, but may be on cooldown
            if (playerData.GetTimeLeft() <= 0)
            {
                EnabledState();
            }
            else
            {
                CooldownState();
            }
        }
        else
        {
            DisabledState();
        }
    }

    public void EnabledState()
    {
        // With the flag cleared, Update no longer overwrites the cost text, colour or fill.
        _isCooldownActive = false;

        // set the active button option
        _buttonToggle.Toggle(true);

        // ability is enabled, set the use button
        useButton.interactable = true;
        cooldownDisplay.gameObject.SetActive(false);

        // set the cost
        costText.text = coreData.useResourceCost.ToString();
        resourceIcon.sprite = InterfaceController.GetResourceSmall(coreData.useResource);

        // The cost shows white when the player holds enough of the use resource and red otherwise.
        UpdateUseCostColour();
    }

    public void CooldownState()
    {
        // Setting the flag makes Update take over the cost text and the fill each frame.
        _isCooldownActive = true;

        // set the active button option
        _buttonToggle.Toggle(false);

        // ability is enabled, but on cooldown
        cooldownDisplay.gameObject.SetActive(true);

        // set the cost
        resourceIcon.sprite = InterfaceController.GetResourceSmall("cash");

        // Calling Update here sets the skip cost and fill at once; CooldownState itself never
        // writes costText.
        Update();
    }

    /// <summary>
    /// Clears the cooldown flag, as the enabled state does.
    /// </summary>
    public void DisabledState()
    {
        _isCooldownActive = false;

        // set the active button option
        _buttonToggle.Toggle(true);

        // ability is disabled, hide the use button
        useButton.interactable = false;
        cooldownDisplay.gameObject.SetActive(false);

        // set the cost
        costText.text = coreData.useResourceCost.ToString();
        resourceIcon.sprite = InterfaceController.GetResourceSmall(coreData.useResource);

        // A disabled ability still shows its use cost and whether it is affordable, even though
        // the use button cannot be pressed.
        UpdateUseCostColour();
    }

    /// <summary>
    /// Only does work on cooldown; when the time left reaches zero it calls EnabledState, which
    /// clears the flag, so the switch happens once.
    /// </summary>
    void Update()
    {
        if (_isCooldownActive)
        {
            float timeLeft = playerData.GetTimeLeft();
            if (timeLeft <= 0)
            {
                EnabledState();
            }
            else
            {
                int skipCost = playerData.GetSkipCost();

                costText.text = skipCost.ToString();
                // Skipping is paid in cash, so the colour checks cash rather than the ability's
                // use resource.
                costText.color = ResourceManager.HasCash(skipCost) ? Color.white : Color.red;

                float totalCooldown = coreData.cooldownDuration;
                // The fill grows as the cooldown runs down: a 60 second cooldown with 15 left
                // gives (60 - 15) / 60 = 0.75.
                cooldownDisplay.fillAmount = (totalCooldown - timeLeft) / totalCooldown;
            }
        }
    }

    private void UpdateUseCostColour()
    {
        costText.color = ResourceManager.HasResource(coreData.useResource, coreData.useResourceCost) ? Color.white : Color.red;
    }
}
