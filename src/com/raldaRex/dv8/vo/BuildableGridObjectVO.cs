/*
 * Build data for upgradable grid objects: stage counts, build time, build-now rate and resource
 * cost.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class BuildableGridObjectVO : UpgradableGridObjectVO, IVOIn
    {
        public int numBuildStages;
        public int numDestroyedStages;
        public int buildTime;
        public int buildNowRate;
        public string buildResource;
        public int buildResourceQuantity;

        public BuildableGridObjectVO() { }

        /// <summary>
        /// Returns true here, so building one of these needs a build slot.
        /// </summary>
        public override bool OnRequireBuildSlot()
        {
            return true;
        }
    }
}
