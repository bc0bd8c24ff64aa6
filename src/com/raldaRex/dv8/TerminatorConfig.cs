/*
 * Serializable BaseConfig of seven float values and one flag, attackPrefsOnly, each with an
 * inspector-editable default.
 */
namespace com.raldaRex.dv8
{
	[System.Serializable]
	public class TerminatorConfig : BaseConfig
	{
		public float autoMove = 6;
		public float findTarget = 4;
		public float autoAttack = 2;
		public float calculatePlayer = 2;
		public float calculateAI = 3;
		public float boostChance = 0.1f;
		public float autoInterval = 8;
		public bool attackPrefsOnly = true;
	}
}
