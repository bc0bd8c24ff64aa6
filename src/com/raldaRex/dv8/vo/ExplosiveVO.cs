/*
 * A repairable grid object that explodes: attack strength, radius and falloff, an impact effect id
 * and a sound.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class ExplosiveVO : RepairableGridObjectVO, IVOIn
    {
        public int attack;
        public int attackRadius;
        public int attackFalloff;
        public string impactEffectId;
        public string soundClassName;

        public ExplosiveVO()
        {
            _type = "explosive";
        }
    }
}
