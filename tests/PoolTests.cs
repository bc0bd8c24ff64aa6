using com.raldaRex.dv8.game;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PrefabManager's "GameLogic" pool, made as GameController makes it, spawning copies of an object
    /// that exists (as the inspector's prefab references give it) and taking them back.
    /// </summary>
    public class PoolTests : EngineTest
    {
        [Fact]
        public void DespawnedCopyIsSwitchedOffAndReusedForItsOwnPrefab()
        {
            PrefabManager.NewPool("GameLogic");
            GameObject visionTile = new GameObject("VisionTile");
            visionTile.AddComponent<ParticleSystem>().startLifetime = 2f;
            GameObject waypoint = new GameObject("Waypoint");

            GameObject first = PrefabManager.PoolGameLogic(visionTile);
            GameObject second = PrefabManager.PoolGameLogic(visionTile);
            Assert.NotSame(first, second);
            Assert.NotSame(visionTile, first);
            Assert.Equal(2f, first.GetComponent<ParticleSystem>().startLifetime);
            Assert.True(first.activeSelf);
            Assert.True(PrefabManager.IsSpawned("GameLogic", first));
            Assert.False(PrefabManager.IsSpawned("GameLogic", visionTile));

            PrefabManager.Destroy("GameLogic", first);
            Assert.False(first.activeSelf);
            Assert.False(PrefabManager.IsSpawned("GameLogic", first));

            // An object the pool did not spawn is left as it is.
            PrefabManager.Destroy("GameLogic", visionTile);
            Assert.True(visionTile.activeSelf);

            GameObject other = PrefabManager.PoolGameLogic(waypoint);
            Assert.NotSame(first, other);
            Assert.Null(other.GetComponent<ParticleSystem>());

            GameObject again = PrefabManager.PoolGameLogic(visionTile);
            Assert.Same(first, again);
            Assert.True(again.activeSelf);
            Assert.True(PrefabManager.IsSpawned("GameLogic", again));
            Assert.True(second.activeSelf);
        }
    }
}
