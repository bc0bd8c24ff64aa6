/*
 * Fills a catalogue entry for one ability from its core data: name, description, portrait, radius,
 * use cost and damage. SetAvailable shows a locked overlay with the level and object needed; it
 * should follow Populate, which stores that level.
 */
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;

public class AbilityItem : MonoBehaviour {

    public Text title;
    public Text description;
    public Image image;

    [Header("Stats")]
    public Text radiusText;
    public Text damageText;
    public Text costText;
    public Image costResource;

    [Header("Locked Display")]
    public GameObject lockedOverlay;
    public Text lockedText;

    private int _level;

    public void Populate(AbilityVO coreData)
    {
        // Stored only for the locked message built in SetAvailable.
        _level = coreData.minLevel;

        title.text = coreData.GetName();
        description.text = coreData.GetDescription();
        
        // Load pic
        Sprite abilityPortrait = InterfaceController.GetAbilityImage(coreData.GetPortraitIcon(false), false);
        image.sprite = abilityPortrait;

        // Set stats
        radiusText.text = coreData.radius.ToString();

        costResource.sprite = InterfaceController.GetResourceSmall(coreData.useResource);
        costText.text = coreData.useResourceCost.ToString();

        // Damage
        string damageDisplay = coreData.isDamageUniform ? coreData.damage.ToString() : string.Format("0-{0}", coreData.damage);
        // Non-uniform damage shows as a range from zero, so damage 40 gives "0-40", and a
        // percentage ability then reads "0-40%".
        if (coreData.isPercentage)
        {
            damageDisplay += "%";
        }
        damageText.text = damageDisplay;
    }

    public void SetAvailable(bool isAvailable)
    {
        // The overlay is active exactly when the item is unavailable; the locked text is only
        // rebuilt in that case.
        lockedOverlay.SetActive(!isAvailable);
        if (!isAvailable)
        {
            GridObjectVO dependency = GameManager.GetAbilityDependencyObject();
            // In the localised template %s takes the level and %o the dependency object's name.
            string requirementText = L.S("uiRequiredObject").Replace("%s", _level.ToString()).Replace("%o", dependency.GetName());

            lockedText.text = L.S("uiItemLocked") + "\n" + requirementText;
        }
    }
}
