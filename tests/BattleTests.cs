using System.Collections.Generic;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// An attack's AttackInfo: built from the server's result for each target (ActionManager),
    /// applied to the target's health at once and shown when the shot lands; and built by GridObject
    /// itself for damage that has no server result. (A turret cannot be placed here: its health
    /// bar needs the UI.)
    /// </summary>
    public class BattleTests : MapTest
    {
        [Fact]
        public void ServerHitIsAppliedAtOnceAndKillsOnlyOnTheFatalOne()
        {
            GridObject tower = Place("t1", 1, 1, 2, 2);
            GridObject wall = Place("w1", 1, 1, 5, 2);

            List<AttackInfo> hits = ActionManager.GetAttackInfoList(new[] { Result("w1", 60, 40) }, tower);
            AttackInfo hit = Assert.Single(hits);
            Assert.Same(wall, hit.target);
            Assert.Same(tower, hit.attacker);
            Assert.Equal(new Vector3(5, 0, 2), hit.position);

            // Fired as a turret or unit fires a shot: the health drops now, the hit is shown when
            // the shot lands.
            tower.AddOutgoingAttack(hit, hits);
            wall.TakeAttackInfo(hit, true);
            Assert.Equal(40, wall.GetHealth());
            Assert.False(hit.didKill);
            Assert.Equal(1, tower.GetOutgoingAttackCount());
            Assert.Equal(1, wall.GetIncomingAttackCount());

            wall.DoQueuedIncomingAttack(hit);
            Assert.Equal(0, tower.GetOutgoingAttackCount());
            Assert.Equal(0, wall.GetIncomingAttackCount());

            // Applied at once, as for an attacker that fires nothing.
            AttackInfo fatal = ActionManager.GetAttackInfoList(new[] { Result("w1", 40, 0) }, tower)[0];
            wall.TakeAttackInfo(fatal);
            Assert.True(fatal.didKill);
            Assert.True(wall.IsDead());

            AttackInfo late = ActionManager.GetAttackInfoList(new[] { Result("w1", 10, 0) }, tower)[0];
            wall.TakeAttackInfo(late);
            Assert.False(late.didKill);
        }

        [Fact]
        public void WorldDamageHurtsAndKillsWithoutAServerResult()
        {
            GridObject wall = Place("w1", 1, 1, 5, 2);

            wall.TakeWorldDamage(30);
            Assert.Equal(70, wall.GetHealth());
            Assert.False(wall.IsDead());

            wall.TakeWorldDamage(100);
            Assert.Equal(0, wall.GetHealth());
            Assert.True(wall.IsDead());

            wall.TakeWorldDamage(10);
            Assert.Equal(0, wall.GetHealth());
        }

        private static AttackTargetVO Result(string wallId, int damage, int health)
        {
            AttackTargetVO result = new AttackTargetVO();
            result.targetType = "decoration";
            result.targetId = wallId;
            result.damage = damage;
            result.health = health;
            return result;
        }
    }
}
