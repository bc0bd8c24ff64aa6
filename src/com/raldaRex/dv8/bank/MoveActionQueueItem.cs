namespace com.raldaRex.dv8.bank {
    using com.raldaRex.dv8.util;
    using UnityEngine;

    /// <summary>
    /// A move request held back by ActionManager until its traveller has stopped walking; the
    /// queue is run from ActionManager.OnUpdate.
    /// </summary>
    public class MoveActionQueueItem {
        public TravellingObject traveller;
        public Vector2 target;
        public bool forceUpdateClient;
        public PathData pathData;

        public MoveActionQueueItem(TravellingObject traveller, Vector2 target, bool forceUpdateClient, PathData pathData) {
            this.traveller = traveller;
            this.target = target;
            this.forceUpdateClient = forceUpdateClient;
            this.pathData = pathData;
        }
    }
}
