using System;
using System.Collections.Generic;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;
using UnityEngine;
using com.raldaRex.dv8;

namespace com.raldaRex.dv8.net
{
    public static class LocalServer
    {
        // ------------------------
        //  PROPERTIES
        // Determine of resources should be rejected, or accepted, when BUY request is made.
        private static bool falseResources;

        /// <summary>
        /// If True, attacks will miss and always give a random variety of damage...
        /// </summary>
        private static bool allowMisses = true;

        /// <summary>
        /// Is this tool active...?
        /// </summary>
        static bool isActive = false;

        /// <summary>
        /// Queue of "actions" (atm. just new object actions) that need to be processed in order to simulate a normal game
        /// </summary>
        static List<ActionRequestVO> queue = new List<ActionRequestVO>();

        /// <summary>
        /// Runs the queue every 0.1 seconds
        /// </summary>
        static Timer updater;
        /// <summary>
        /// Counter behind the "deployedUnitN" unique ids. Load resets it to zero; Unload leaves it
        /// alone.
        /// </summary>
        static int _deployedUnits = 0;

        // ------------------------
        //  ACCESSORS
        public static bool FalseResources
        {
            get { return falseResources; }
            set { falseResources = value; }
        }

        public static bool AllowMisses
        {
            get { return allowMisses; }
            set { allowMisses = value; }
        }

        /// <summary>
        /// Unload runs first so a second Load never leaves two queue timers running.
        /// </summary>
        public static void Load()
        {
            Unload();

            isActive = true;

            // Timer(0.1f, 0, ...) is the periodic queue runner; Unload removes it.
            updater = new Timer(0.1f, 0, RunQueue);
            _deployedUnits = 0;
        }

        /// <summary>
        /// Resets the flags to their defaults and drops queued requests without processing them.
        /// </summary>
        public static void Unload()
        {
            if (updater != null)
                updater.Remove();

            FalseResources = false;
            AllowMisses = true;

            isActive = false;
            queue.Clear();

            updater = null;
        }

        public static bool IsLoaded()
        {
            return isActive;
        }

        /// <summary>
        /// Takes action request vo's and stores them for later processing...
        /// </summary>
        /// <param name="vo"></param>
        public static void HandleAction(ActionRequestVO vo)
        {
            queue.Add(vo);
        }

        /// <summary>
        /// Creates proper new object VO...
        /// </summary>
        /// <param name="action"></param>
        public static void NewObject(ActionVO action)
        {
            NewObjectVO o = new NewObjectVO();

            // Generate random number
            float randomNum = UnityEngine.Random.value * 2147483647;
            o.id = Mathf.FloorToInt(randomNum).ToString();

            // X / Y / Type / UnitType (future...?)
            o.type = action.type;
            o.tempId = action.id;
            o.playerId = action.playerId;
            o.coreId = action.GetString("coreObjectId");
            o.col = action.GetInt("colPosition");
            o.row = action.GetInt("rowPosition");
            o.rotation = action.GetInt("rotation");

            // some objects take time...
            int time = action.time;
            int level = 1;

            if (o.type == "unit")
            {
                // Column and row -1 mean the unit goes into training rather than onto the map. It
                // finishes at once (time 0) only when a unit is already training.
                if (o.col == -1 && o.row == -1)
                {
                    // Training a new unit...
                    if (GameManager.GetTrainingUnitCount() > 0)
                        time = 0;
                }
                else
                {
                    // Already something there...
                    UnitObject oldUnit = MapManager.GetObjectAtPos<UnitObject>(o.row, o.col, true);
                    if (oldUnit != null)
                    {
                        ValidationErrorVO error = new ValidationErrorVO();
                        // Code 201 rejects placing a unit on a cell that already holds one; the
                        // error echoes the action, the object type and the temp id.
                        error.code = ServerError.POSITION_OCCUPIED;
                        error.action = action.action;
                        error.info = new Dictionary<string, object>();
                        error.info["objectType"] = action.type;
                        error.info["id"] = action.id;

                        ActionManager.ProcessValidationError(error);
                        return;
                    }

                    o.readyToUse = true;
                    o.uniqueId = "deployedUnit" + (++_deployedUnits);

                    // Registers the local player on the map so the deployed unit has an owner
                    // entry.
                    PlayerManager.AddPlayer(new MapPlayerVO
                    {
                        playerId = PlayerManager.GetLocalPlayerId(),
                        name = PlayerManager.GetLocalName(),
                        allianceId = PlayerManager.GetLocalAllianceId(),
                        paletteColor = string.Empty
                    });
                }

                level = GameManager.GetCurrentUnitLevel(o.coreId);
            }

            o.level = level;
            o.timeStamp = time;

            ActionManager.ProcessNewObject(o);
        }

        /// <summary>
        /// Handles a force upgrade...
        /// </summary>
        /// <param name="action"></param>
        public static void Upgrade(ActionVO action)
        {
            UpgradeVO vo = new UpgradeVO();

            vo.objectType = action.type;
            vo.objectId = action.id;
            vo.cost = action.GetInt("cost");

            // The cast and the object are not null-checked; an unknown id or a non-upgradable
            // object throws here.
            UpgradableObject currentMapObject = MapManager.FindGridObject(vo.objectType, vo.objectId) as UpgradableObject;

            BuildingLevelVO levelData = GameManager.GetBuildingLevel(currentMapObject, currentMapObject.GetUpgradeLevel() + 1);

            vo.levelData = levelData;
            // Level data is requested for the next level even when the object is at max level;
            // canUpgrade reports whether that level is valid.
            vo.canUpgrade = !currentMapObject.IsMaxLevel();

            ActionManager.ProcessUpgradeVO(vo);
        }

        /// <summary>
        /// Handles ability usage...
        /// </summary>
        /// <param name="vo"></param>
        public static void UseAbility(ActionVO vo)
        {
            string playerId = vo.playerId;
            bool isLocalPlayers = PlayerManager.IsLocalPlayer(playerId);

            // Execute command...
            List<string> terrainTypes = new List<string> { "spawnpad", "terrain" };
            UseAbilityVO abilityVO = new UseAbilityVO();
            abilityVO.playerId = playerId;
            abilityVO.abilityId = vo.id;
            abilityVO.col = vo.GetInt("col");
            abilityVO.row = vo.GetInt("row");

            // Figure out targets
            AbilityVO ability = GameManager.GetAbilityCoreData(vo.id);
            List<AbilityTargetVO> targets = new List<AbilityTargetVO>();
            List<GridObject> objectsInRadius = MapManager.GetObjectsInCircle<GridObject>(abilityVO.row, abilityVO.col, ability.radius);

            float baseDamage = 0;
            int damage = ability.damage;
            string targetType = ability.targetType;

            // Loop all targetted...
            foreach (GridObject target in objectsInRadius)
            {
                // Proceed with valid targets!
                string type = target.GetCoreType();

                if (terrainTypes.Contains(type))
                    continue;

                // A matching type always passes. Otherwise avatars are skipped; other objects pass
                // only when the ability has no target type.
                if (type != targetType)
                {
                    if (type == "avatar")               // Player owned...
                        continue;
                    if (!string.IsNullOrEmpty(targetType))
                        continue;
                }

                // Same team...
                bool isSameAlliance = PlayerManager.IsSameAlliance(playerId, target.GetPlayerId());

                // Damage allies is set
                if (ability.isDamageAllies)
                {
                    // it's a bUff or heems, dun whack...
                    if (damage < 0 && !isSameAlliance)
                        continue;
                }
                // Damage allies IS NOT set
                else
                {
                    // Local player do not whack...
                    if (playerId == target.GetPlayerId())
                        continue;

                    // Same alliance, do not whack...
                    if (isSameAlliance)
                        continue;
                }

                int health = target.GetHealth();

                // Is already dead, skip
                if (health == 0)
                    continue;

                // Calculate damage...
                int calcDamage = 0;

                // Disabling
                if (ability.isDisabling)
                {
                    calcDamage = damage;
                }
                else
                {
                    // Calculate damage off Dammage|Damage_Range ... or straight damage...
                    // Damage uniform. ot walkthrough? No randomness
                    calcDamage = ((ability.isDamageUniform || GameManager.IsInWalkthrough()) ? damage : UnityEngine.Random.Range(0, damage));

                    // rounding errors.... back to something simple, damnit!!
                    if (ability.isPercentage)
                        calcDamage = Mathf.FloorToInt(health * (calcDamage / 100.0f));

                    // Damage mod
                    calcDamage = Mathf.CeilToInt(calcDamage * target.PlayerData.damageMod);
                }

                // Add new target
                AbilityTargetVO atVO = new AbilityTargetVO();
                targets.Add(atVO);

                // Create new target info...
                atVO.targetType = type;
                atVO.targetId = target.PlayerData.id;

                // UPDATE OTHER TARGET VO WITH ATTACK INFORMATION...
                baseDamage = UpdateAttackTargetVO(atVO, target, baseDamage, calcDamage, isLocalPlayers);
            }

            // Loop all damaged - complete!
            abilityVO.baseDamage = baseDamage;
            abilityVO.targets = targets.ToArray();

            ActionManager.ProcessUseAbilityVO(abilityVO);
        }

        public static void Attack(ActionVO vo)
        {
            AttackVO attackVO = new AttackVO();

            // set data from VO
            attackVO.attackerId = vo.GetString("attackerId");
            attackVO.attackerType = vo.GetString("attackerType");
            attackVO.targetId = vo.GetString("targetId");
            attackVO.targetType = vo.GetString("targetType");
            attackVO.baseDamage = MapManager.GetBaseDamage();

            // get objects
            GridObject attacker = MapManager.FindGridObject(attackVO.attackerType, attackVO.attackerId);
            GridObject target = MapManager.FindGridObject(attackVO.targetType, attackVO.targetId);

            // this should not happen, but was added to allow debug in sync tests...
            // bug occured when you try to centre (when attackee list is open) on an object which is about to be destroyed
            if (attacker == null || target == null)
            {
                DBG.Error("LocalServer::Attack", "Attacker or target is null -- cannot continue!");
                return;
            }

            GridObject blocker = null;

            // Game supports Line Of Sight
            if (attacker.ShouldDoLineOfSight(target))
            {
                // Destroyable targets (i.e. non HQs and Contributors)
                if (target.PlayerData.isDestroyable)
                {
                    // The objects between attacker and target are walked in order from the
                    // attacker. The first live obstacle that blocks becomes the hit object instead
                    // of the target.
                    List<GridObject> mapObjects = MapManager.GetObjectsBetween(attacker, target);
                    int length = mapObjects.Count;
                    Dictionary<string, bool> uniqCheck = new Dictionary<string, bool>();
                    bool coverCheck = attacker.ShouldDoCoverChecks(target);

                    for (int i = 0; i < length; i++)
                    {
                        GridObject mapObject = mapObjects[i];

                        if (mapObject == attacker || mapObject == target || mapObject.IsDead(false))
                            continue;

                        // STOP! In the name of LOS...
                        if (mapObject.DoesObstruct(attacker))
                        {
                            blocker = mapObject;
                            break;
                        }

                        // Not blocking; with cover disabled, skip the cover roll and check the next
                        // object.
                        if (!coverCheck)
                            continue;

                        int nextIndex = i + 1, prevIndex = i - 1;
                        string clientId = mapObject.GetClientId();
                        if (nextIndex >= length || uniqCheck.ContainsKey(clientId))
                            continue;

                        // Cover the next object is the target...
                        GridObject adjacentGrid = mapObjects[nextIndex];

                        // there is an object before this one and it's the attacker!
                        if (prevIndex >= 0 && mapObjects[prevIndex] == attacker)
                        {
                            // mark as uniq check so when next obstacle in json is found, movement will be allowed in any case
                            uniqCheck[clientId] = true;
                        }
                        // the object after this one is the target!
                        else if (adjacentGrid == target && mapObject.IsCoverFor(target))
                        {
                            // If the mapObstacle is next to the attacker, no cover
                            if (attacker.Distance(mapObject.GetPos()) <= 1)
                            {
                                continue;
                            }

                            // otherwise, if it's of a certain level, make 2+ grids HE away possible...
                            int los = mapObject.GetLineOfSight();
                            // The roll is compared with the cover's line-of-sight value: with a
                            // value of 70, a roll above 70 hits the cover instead.
                            int losHit = GameUtil.GetRandom(0, 100);

                            // Nope - destroyed that line of sight baby!
                            if (losHit > los)
                            {
                                blocker = mapObject;
                                break;
                            }
                        }
                    }
                }
            }


            // Set blocker if exists...
            if (blocker != null)
            {
                // When something blocks, the original target moves into the blocker fields and the
                // blocking object becomes the real target.
                attackVO.blockerId = attackVO.targetId;       // original targetID becomes blockerID
                attackVO.blockerType = attackVO.targetType;   // original targetTYPE becomes blockerTYPE
                attackVO.targetId = blocker.GetServerId();
                attackVO.targetType = blocker.GetCoreType();
                target = blocker;
            }

            // Figure out attack and splash ranges

            int attackRange = 0;
            int blastRange = 0;

            // Only these attacker types set ranges; any other type keeps range 0 and blast 0.
            switch (attackVO.attackerType)
            {
                case "avatar":
                case "unit":
                    attackRange = (attacker as UnitObject).GetAttackRadius();
                    blastRange = (attacker as UnitObject).GetBlastRadius();
                    break;

                case "contributor":
                    attackRange = (attacker as ContributorObject).GetAttackRadius();
                    blastRange = (attacker as ContributorObject).GetBlastRadius();
                    break;

                case "trap":
                    attackRange = (attacker as TrapObject).CoreTrap.attackRadius;
                    blastRange = (attacker as TrapObject).GetBlastRadius();
                    break;
            }

            // Splash ability disabled, update zero
            if (!GameManager.SetupData.useAreaOfEffect)
            {
                blastRange = 0;
            }

            // Figure out the distance and modifier for main target damage modifier
            float distanceModifier = 1;
            int distance = attacker.Distance(target);

            // Out range is halved per distance
            if (distance > attackRange)
                distanceModifier = 1f / (1 << (distance - attackRange));

            // AOE figuring stuff...
            string attackerPlayerId = attacker.GetPlayerId();

            // Damage all objects around the main target...
            List<GridObject> damagedGrids = target.GetObjectsAround<GridObject>(blastRange);

            // Add main target to the list of damaged grids...
            damagedGrids.Add(target);

            // Loop all! Figure attack info for all targets...
            List<AttackTargetVO> targetsVO = new List<AttackTargetVO>();

            foreach (GridObject splashTarget in damagedGrids)
            {
                // Owned by the attacking player? skip...
                if (splashTarget.IsPlayers(attackerPlayerId))
                    continue;

                // TARGET's CLIENT will be sending ATTACKS for himself and his teammates...
                if (PlayerManager.IsSameAlliance(attackerPlayerId, splashTarget.GetPlayerId()))
                    continue;

                AttackTargetVO atVO = new AttackTargetVO();
                targetsVO.Add(atVO);

                // Create new target info...
                atVO.targetType = splashTarget.GetCoreType();
                atVO.targetId = splashTarget.GetServerId();

                // UPDATE OTHER TARGET VO WITH ATTACK INFORMATION...
                attackVO.baseDamage = UpdateAttackTargetVO(atVO, splashTarget, attacker, target, distanceModifier, attackVO.baseDamage);
            }

            // Loop all damaged - complete!
            attackVO.targets = targetsVO.ToArray();

            // Report attack to ActionManager as AttackVO
            ActionManager.ProcessAttackVO(attackVO);
        }

        /// <summary>
        /// Updates the other target with appropriate attack info (damage, health, etc)
        /// </summary>
        /// <param name="targetVo"></param>
        /// <param name="target"></param>
        /// <param name="attacker"></param>
        /// <param name="originalTarget"></param>
        /// <param name="distanceModifier"></param>
        /// <param name="baseDamage"></param>
        /// <returns></returns>
        static float UpdateAttackTargetVO(AttackTargetVO targetVo, GridObject target, GridObject attacker, GridObject originalTarget, float distanceModifier, float baseDamage)
        {
            // Calculate damage for this object
            int damage = attacker.CalculateDamage(target, distanceModifier);

            // Figure out SPLASH distance ert...
            int distance = originalTarget.Distance(target);

            // Is splash target
            if (distance > 0)
                damage = Mathf.CeilToInt(damage / (float)(1 << distance));

            // Return full update...
            return UpdateAttackTargetVO(targetVo, target, baseDamage, damage, attacker.IsLocalPlayers());
        }

        static float UpdateAttackTargetVO(AttackTargetVO targetVo, GridObject target, float baseDamage, int damage, bool isAttackLocalPlayer)
        {
            // was target alive before?
            bool wasAlive = target.GetHealth() > 0;
            // The damage medal can only be earned when the ratio was below 1 before this hit, so
            // it is awarded once, on the hit that completes the damage.
            bool emptyBulletMedal = baseDamage < 1;

            // set target health and damage
            targetVo.damage = damage;
            // Health is clamped at 0. Objects that are not destroyable are kept at 1 or more, so
            // killing them never awards a kill medal.
            targetVo.health = Math.Max(target.GetHealth() - damage, 0);

            // some objects cannot go below 1
            if (!target.PlayerData.isDestroyable)
                targetVo.health = Math.Max(targetVo.health, 1);

            // Add time bonus (local player required...)
            if (!GameManager.IsInWalkthrough() && target.GetHealth() - damage <= 0 && isAttackLocalPlayer)
                targetVo.timeBonus = target.GetRandomTimeBonus();

            // MEDAL STUFF INCOMING!!
            if (GameManager.IsMedalSystemActive())
            {
                bool isHeadquarter = false;
                UpgradableObject upgradableObject = target as UpgradableObject;

                if (upgradableObject != null && GameManager.IsUpgradeDependency(upgradableObject))
                    isHeadquarter = true;

                // Kill medals....
                if (wasAlive && targetVo.health <= 0)
                {
                    // HQ Kill AvatarObject Medal
                    if (target is AvatarObject)
                    {
                        targetVo.starTypeAchieved = GameManager.SetupData.avatarKillStarType;
                    }

                    // HQ Kill DroneFactory and SatelliteSilo Medal
                    else if (isHeadquarter)
                    {
                        targetVo.starTypeAchieved = GameManager.SetupData.hqKillStarType;
                    }
                }

                // Calculate Damage Medal stuff...
                if (!isHeadquarter && !MapManager.ThisMap.localBaseDamageMedal)
                {
                    float totalBase = 0;
                    float damageBase = 0;

                    // Loop all factories and satellites...
                    foreach (GridObject mObject in MapManager.GetGridObjects())
                    {
                        FactoryObject factory = mObject as FactoryObject;
                        SiloObject silo = mObject as SiloObject;

                        // Cannot do anything if it's not a drone or satellite factory / silo...
                        if (factory == null && silo == null)
                            continue;

                        // Ignore Headquarters for base damage total...
                        if (mObject is UpgradableObject)
                        {
                            UpgradableObject uMObject = (UpgradableObject)mObject;

                            // Ignore upgrade dependencies (hq's, silos, factories)...
                            if (uMObject is UpgradableObject && GameManager.IsUpgradeDependency(uMObject))
                                continue;
                        }

                        // Append to totalBase
                        totalBase += mObject.GetMaxHealth();

                        // Append damage to base
                        if (mObject == target)
                        {
                            // If this is the target, use targetVo.health instead of the actual
                            // health value, because we're basing our calcs off prospective health!
                            damageBase += targetVo.health;
                        }
                        else
                        {
                            // Otherwise add the current health of this building to the damageBase
                            damageBase += mObject.GetHealth();
                        }
                    }

                    // Calculate base damage ratio...
                    baseDamage = 1 - (1 / totalBase * damageBase);

                    // 100% damage medal...
                    if (emptyBulletMedal && baseDamage >= 1)
                    {
                        targetVo.starTypeAchieved = GameManager.SetupData.damageKillStarType;
                    }
                }
            }

            return baseDamage;
        }

        /// <summary>
        /// RECALL ALL UNITS - when in invasion mode...
        /// </summary>
        /// <param name="vo"></param>
        private static void RecallAllUnits(ActionVO vo)
        {
            ActionManager.ProcessRecallVO(new RecallVO
            {
                playerId = PlayerManager.GetLocalPlayerId(),
                units = new PlayerUnitVO[0]
            });
        }

        /// <summary>
        /// End Invasion Mode local.
        /// </summary>
        /// <param name="vo"></param>
        private static void EndInvasion(ActionVO vo)
        {
            ActionManager.ProcessEndInvasionVO(new EndInvasionVO
            {
                playerMapId = MapManager.GetThisUniqueId(),             // The map's unique ID
                attackerId = PlayerManager.GetLocalPlayerId()           // The player who ended the invasion
            });
        }

        /// <summary>
        /// Deploy object - invasion mode.
        /// </summary>
        /// <param name="vo"></param>
        private static void Deploy(ActionVO vo)
        {
            // Response object
            DeployVO deployVo = new DeployVO();

            // Set the player ID, unique object ID and client ID...
            PlayerTravellingObjectVO ptoVO = vo.GetVO("unitData") as PlayerTravellingObjectVO;
            ptoVO.uniqueId = "deployedUnit" + (++_deployedUnits);

            deployVo.playerData = vo.GetVO("playerData") as PlayerAttackInfoVO;
            deployVo.objectData = ptoVO;

            ActionManager.ProcessDeployVO(deployVo);
        }

        /// <summary>
        /// Receives action commands...  Do an initial check for correct actions, then delegate until exhausted...
        /// </summary>
        /// <param name="vo"></param>
        private static void HandleRequest(ActionRequestVO vo)
        {
            // If this is an action which requires handling locally, handle it
            foreach (ActionVO action in vo.actions)
            {
                if (action.action == "buyobject")
                {
                    NewObject(action);
                    return;
                }
                else if (action.action == "finishupgrade")
                {
                    Upgrade(action);
                    return;
                }
                else if (action.action == "attackobject")
                {
                    Attack(action);
                    return;
                }
                else if (action.action == "useplayerability")
                {
                    UseAbility(action);
                    return;
                }
                else if (action.action == "endinvasion")
                {
                    EndInvasion(action);
                    return;
                }
                else if (action.action == "recallallunits")
                {
                    RecallAllUnits(action);
                    return;
                }
                else if (action.action == "deployunit" || action.action == "deployavatar")
                {
                    Deploy(action);
                    return;
                }
            }

            // Everything else goes straight to the ActionManager
            ActionManager.ProcessActionRequest(vo);
        }

        /// <summary>
        /// Runs through the queue of available actions, and outputs the server results
        /// </summary>
        public static void RunQueue()
        {
            // The count is reread on every pass, so requests queued while handling are also
            // processed in this run, then cleared.
            for (int i = 0; i < queue.Count; i++)
            {
                HandleRequest(queue[i]);
            }

            // Empty the queue...
            queue.Clear();
        }
    }
}
