// The in-process stand-in of the game server: the peer that the SmartFox stand-in talks to instead of a socket.
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;

namespace GameServerStandIn
{
    /// <summary>A message from the server to the client: an extension command and its parameters.</summary>
    public class ServerMessage
    {
        public readonly string Command;
        public readonly ISFSObject Params;

        public ServerMessage(string command, ISFSObject parameters)
        {
            Command = command;
            Params = parameters;
        }
    }

    /// <summary>
    /// The seam that SmartFox calls: Connect, Login and Handle. Each message returned by Login or
    /// Handle reaches the client as an EXTENSION_RESPONSE event {"cmd", "params"}, in order, after
    /// the event of the call itself.
    /// Replies are value objects in the wire form that the game reads ({"": fields, "type": the
    /// value object's class}), sent as "transmit" {"response": value object}; the data files
    /// (ServerData/setup, serversettings, refresh, base, enemybase, territories, territorymap,
    /// territorymap2, shop, news, leaderboard, clans, walkthrough) hold them in that form; an
    /// account with its own refresh data (refresh.userId) is that player, and a player who has not
    /// done the walkthrough is sent it after the refresh data. Actions (DV8.updateData) get one
    /// reply each: the value object that their handler waits for, or the action echoed back; then
    /// the absent defender's turrets fire. New objects get ids counted from 1000; levels and damage
    /// come from the setup data, and a base's damage from its buildings' health as the local server
    /// reckons it; a silo or factory of another player that a hit destroys gives the loot that the
    /// client reckons it holds; a won campaign map gives its rewards once, a won territory its
    /// rewards to the player holding it; a base comes with the asking player's population, the
    /// player's own with its buildings at the levels reached; the objects of the bases and those
    /// bought or deployed are remembered with their map, place, level and health (a base joined
    /// again starts from its data, its buildings' upgrades kept), the clans as they are created,
    /// joined, left, edited, kicked from and handed over, a clan that its last member leaves
    /// disbanded, and the alliances that players change to; a clan list names the rank of the
    /// asking player's clan.
    /// The player's own base comes with the time till their next AI encounter (setup data); an
    /// opened supply crate gives the setup's crate resource; an AI encounter (player "0") brings a
    /// unit of each of the setup's unit types onto the free tiles nearest the headquarters, into
    /// the attack model, and its end takes them off.
    /// The best match is the first base of another player; the attack targets are the other
    /// players' bases; the best territory match the first territory that the player's alliance can
    /// attack or, defending, its own under attack. No validation, misses or cover. Every purchase
    /// verification is refused.
    /// </summary>
    public class GameServer
    {
        private const string VoNamespace = "com.raldaRex.dv8.vo.";

        /// <summary>The object types of the map and setup data, with the names of their lists.</summary>
        private static readonly Dictionary<string, string> Lists = new Dictionary<string, string>
        {
            { "factory", "factories" },
            { "contributor", "contributors" },
            { "silo", "silos" },
            { "decoration", "decorations" },
            { "spawnpad", "spawnpads" },
            { "teleporter", "teleporters" },
            { "terrain", "terrain" },
            { "trap", "traps" },
            { "explosive", "explosives" },
            { "unit", "units" },
            { "avatar", "avatars" }
        };

        private class MapObject
        {
            public string Type;
            public string Id;
            public string CoreId;
            public string PlayerId;
            public int Level;
            public int Health;
            public int Col;
            public int Row;
            public string MapId;
            // A turret's next shot (server time, seconds).
            public int NextAttack;
        }

        /// <summary>The players' bases (PlayerMapDataVO wire form): the local player's first, then a
        /// second player's, whom the best match finds, then the territories' maps, then the
        /// walkthrough account's player's.</summary>
        private static readonly string[] Bases = { "base", "enemybase", "territorymap", "territorymap2", "newbase" };

        /// <summary>The server that a SmartFox connects to.</summary>
        public static GameServer Instance = new GameServer();

        // The map objects by type and id, read from the base on first use.
        private Dictionary<string, MapObject> objects;
        // The deployed units (their unitData) by type and id, until they are recalled.
        private readonly Dictionary<string, ISFSObject> deployed = new Dictionary<string, ISFSObject>();
        // The territories' owners since their battles, by territory id.
        private readonly Dictionary<string, int> territoryOwners = new Dictionary<string, int>();
        // The alliances that players changed to, by player id.
        private readonly Dictionary<string, int> alliances = new Dictionary<string, int>();
        // The campaign maps won, whose rewards are given.
        private readonly HashSet<string> campaignsWon = new HashSet<string>();
        private readonly long epoch = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - (long)Time.realtimeSinceStartup;
        // The clans, read from the data on first use.
        private List<ISFSObject> clans;
        private int nextId = 1000;
        private int deployCount;

        /// <summary>Accepts a connection from this machine only.</summary>
        public bool Connect(string host, int port)
        {
            return host == "127.0.0.1" || host == "localhost";
        }

        /// <summary>Accepts every login and then sends "zone.join", which the client waits for.</summary>
        public List<ServerMessage> Login()
        {
            List<ServerMessage> messages = new List<ServerMessage>();
            messages.Add(new ServerMessage("zone.join", new SFSObject()));
            return messages;
        }

        /// <summary>The replies to one extension request.</summary>
        public List<ServerMessage> Handle(ExtensionRequest request)
        {
            List<ServerMessage> replies = new List<ServerMessage>();
            ISFSObject parameters = request.Params;
            if (request.Command == "transmit")
            {
                Transmit(parameters.GetUtfString("command"), parameters.GetSFSArray("arguments"), replies);
            }
            else if (request.Command == "base.join")
            {
                // A base joined again starts from its data, as its map data is sent from it.
                Read(new[] { Fields(Base(parameters.GetInt("playerMapId").ToString())) });
                SFSObject joined = new SFSObject();
                joined.PutInt("playerMapId", parameters.GetInt("playerMapId"));
                replies.Add(new ServerMessage("base.join", joined));
            }
            else if (request.Command == "base.leave")
            {
                replies.Add(new ServerMessage("base.leave", new SFSObject()));
            }
            return replies;
        }

        private void Transmit(string command, ISFSArray arguments, List<ServerMessage> replies)
        {
            ISFSObject vo = null;
            switch (command)
            {
                case "DV8.getPlayerIdFromUserId":
                    // The request names the account by its social id or, in its other form, its user id.
                    ISFSObject login = arguments.GetSFSObject(0);
                    string account = login.ContainsKey("userId") ? Text(login, "userId") : Text(login, "socialId");
                    vo = New("PlayerIdVO");
                    Fields(vo).PutUtfString("playerId", Text(Fields(Fields(Refresh(account)).GetSFSObject("playerData")), "id"));
                    Fields(vo).PutInt("setupDataLastUpdate", Setup().GetInt("lastUpdate"));
                    break;
                case "DV8.getSetupData":
                    vo = ServerData.Load("setup");
                    break;
                case "DV8.getServerSettings":
                    vo = ServerData.Load("serversettings");
                    Fields(vo).PutInt("serverTime", Now());
                    break;
                case "DV8.getRefreshData":
                    ISFSObject refresh = Refresh(Text(arguments.GetSFSObject(0), "userId"));
                    Fields(refresh).PutInt("serverTime", Now());
                    Ally(Fields(Fields(refresh).GetSFSObject("playerData")), "id");
                    replies.Add(Reply(refresh));
                    // A player who has not done the walkthrough gets it after their data.
                    if (!Fields(Fields(refresh).GetSFSObject("playerData")).GetBool("walkthroughComplete"))
                    {
                        vo = ServerData.Load("walkthrough");
                    }
                    break;
                case "DV8.getMapData":
                    vo = MapData(arguments.GetSFSObject(0));
                    Ally(Fields(vo), "playerId");
                    break;
                case "DV8.getMapDataId":
                    vo = Matched(Base(Text(arguments.GetSFSObject(0), "playerMapId")));
                    break;
                case "DV8.getShopData":
                    vo = ServerData.Load("shop");
                    break;
                case "DV8.getNewsStories":
                    vo = ServerData.Load("news");
                    break;
                case "DV8.getMatchedMapIdMobile":
                    // The first base of another player.
                    vo = Matched(Bases.Select(ServerData.Load).First(map => Text(Fields(map), "playerId") != Text(arguments.GetSFSObject(0), "playerId")));
                    break;
                case "DV8.getTerritoryMapId":
                    ISFSObject territoryMap = TerritoryMap(Text(arguments.GetSFSObject(0), "allianceTerritoryId"));
                    vo = New("TerritoryMapVO");
                    Fields(vo).PutUtfString("playerMapId", Text(territoryMap, "id"));
                    Fields(vo).PutUtfString("targetPlayerId", Text(territoryMap, "playerId"));
                    break;
                case "DV8.getMatchedTerritory":
                    vo = New("MatchedTerritoryVO");
                    Fields(vo).PutUtfString("allianceTerritoryId", MatchedTerritory(Text(arguments.GetSFSObject(0), "playerId"), Number(arguments.GetSFSObject(0), "isDefending") == 1));
                    break;
                case "DV8.getTimeData":
                    SFSObject time = new SFSObject();
                    time.PutLong("time", Now());
                    replies.Add(new ServerMessage("timedata", time));
                    break;
                case "DV8.updateData":
                    ISFSObject request = Fields(arguments.GetSFSObject(0));
                    ISFSArray actions = request.GetSFSArray("actions");
                    for (int i = 0; i < actions.Count; i++)
                    {
                        replies.Add(Reply(Act(request, actions.GetSFSObject(i))));
                    }
                    Defend(replies, Text(request, "playerId"));
                    break;
            }
            if (vo != null)
            {
                replies.Add(Reply(vo));
            }
        }

        /// <summary>The reply to one action (an ActionVO in its wire form).</summary>
        private ISFSObject Act(ISFSObject request, ISFSObject actionVO)
        {
            ISFSObject action = Fields(actionVO);
            ISFSObject values = action.GetSFSObject("values") ?? new SFSObject();
            string id = Text(action, "id");
            ISFSObject vo;
            switch (Text(action, "action"))
            {
                case "buyobject":
                    return NewObject(action, values);
                case "finishupgrade":
                    return Upgrade(action, values);
                case "getbuildingleveldata":
                    return BuildingLevel(action, values);
                case "attackobject":
                    return Attack(values);
                case "useplayerability":
                    return UseAbility(action, values);
                case "deployunit":
                case "deployavatar":
                    return Deploy(values);
                case "startmove":
                case "move":
                    MapObject traveller;
                    if (Objects().TryGetValue(Key(Text(action, "type"), id), out traveller))
                    {
                        traveller.Col = Number(values, "colPosition");
                        traveller.Row = Number(values, "rowPosition");
                    }
                    goto default;
                case "recallallunits":
                    return Recall(Text(action, "playerId"));
                case "endinvasion":
                    // The values name the attacker, the end type, the stars and the loot; an AI
                    // encounter's end (attacker "0") takes its units off the map.
                    vo = New("EndInvasionVO", values);
                    values.PutUtfString("playerMapId", id);
                    if (Text(values, "attackerId") == "0")
                    {
                        values.PutSFSArray("unitsRemoved", EndEncounter(id));
                    }
                    return vo;
                case "startencounter":
                    return Encounter(id);
                case "opencrate":
                    // What a crate holds (setup data), and the time till the next one (the base's).
                    vo = New("CrateVO");
                    Fields(vo).PutUtfString("resource", Text(Setup(), "crateResource"));
                    Fields(vo).PutInt("amount", Number(Setup(), "crateAmount"));
                    Fields(vo).PutInt("timeTillNextCrate", Number(Fields(Base(id)), "timeTillNextCrate"));
                    return vo;
                case "verifyTransaction":
                    vo = New("VerifyPurchaseVO");
                    Fields(vo).PutBool("success", false);
                    Fields(vo).PutUtfString("productId", Text(values, "productId"));
                    return vo;
                case "getattacktargets":
                    vo = New("AttackListVO");
                    Fields(vo).PutSFSArray("targets", Targets(Text(request, "playerId")));
                    return vo;
                case "getundeployedunits":
                    vo = New("PlayerUnitsVO");
                    Fields(vo).PutSFSArray("units", Undeployed(OwnBase(id)));
                    return vo;
                case "startcampaignmap":
                    // A new session: all the loot of the campaign map (setup data) is left.
                    vo = New("PlayerCampaignMapVO");
                    Fields(vo).PutUtfString("id", id);
                    Fields(vo).PutUtfString("campaignId", id);
                    Fields(vo).PutUtfString("playerId", Text(action, "playerId"));
                    ISFSObject map = Find(Setup().GetSFSArray("campaignMaps"), "id", id) ?? new SFSObject();
                    foreach (string resource in new[] { "coins", "insects", "veg", "meat", "wood", "xp" })
                    {
                        Fields(vo).PutInt(resource + "Left", Number(map, resource));
                    }
                    Fields(vo).PutInt("pointsLeft", Number(map, "scorePoints"));
                    return vo;
                case "updatecampaignmap":
                    return UpdateCampaignMap(request, actionVO, id, values.GetBool("isComplete"));
                case "getleaderboarddata":
                    vo = ServerData.Load("leaderboard");
                    Fields(vo).PutUtfString("dataType", Text(values, "dataType"));
                    return vo;
                case "getterritorydata":
                    SFSDataWrapper ids = values.GetData("territoryIds");
                    return Territories(ids == null ? null : (string[])ids.Data);
                case "getterritoryinfo":
                    return TerritoryInfo(id);
                case "endterritorybattle":
                    return EndTerritoryBattle(id);
                case "changealliance":
                    // The player's new alliance is kept, and its data sent.
                    alliances[Text(action, "playerId")] = Number(values, "allianceId");
                    vo = New("AllianceDataVO");
                    Fields(vo).PutInt("allianceId", Number(values, "allianceId"));
                    Fields(vo).PutUtfString("playerId", Text(action, "playerId"));
                    return vo;
                case "getclaninfo":
                    vo = Clan(id);
                    if (vo == null)
                    {
                        vo = New("ClanVO");
                        Fields(vo).PutUtfString("id", id);
                    }
                    return vo;
                case "getjoinableclans":
                    return ClanList("join", Text(request, "playerId"));
                case "getclanleaderboard":
                    return ClanList("leaderboard", Text(request, "playerId"));
                case "createclan":
                    SFSArray founder = new SFSArray();
                    founder.AddSFSObject(Member(Text(request, "playerId")));
                    vo = NewClan(values, (nextId++).ToString(), Text(request, "playerId"), founder);
                    Clans().Add(vo);
                    return vo;
                case "joinclan":
                case "leaveclan":
                case "kickclanmember":
                case "changeclanleader":
                case "updateclan":
                    ChangeClan(Text(action, "action"), id, Text(request, "playerId"), values);
                    return Echo(request, actionVO);
                default:
                    return Echo(request, actionVO);
            }
        }

        /// <summary>An action with no reply of its own comes back as it went.</summary>
        private static ISFSObject Echo(ISFSObject request, ISFSObject actionVO)
        {
            ISFSObject vo = New("ActionRequestVO");
            Fields(vo).PutUtfString("playerId", Text(request, "playerId"));
            SFSArray echoed = new SFSArray();
            echoed.AddSFSObject(actionVO);
            Fields(vo).PutSFSArray("actions", echoed);
            return vo;
        }

        /// <summary>
        /// The campaign map's end comes back as it went; won for the first time, it gives the
        /// player the map's rewards (setup data), in the reply to DV8.updateData that carries
        /// results.
        /// </summary>
        private ISFSObject UpdateCampaignMap(ISFSObject request, ISFSObject actionVO, string mapId, bool isComplete)
        {
            SFSArray results = new SFSArray();
            results.AddSFSObject(Echo(request, actionVO));
            if (isComplete && campaignsWon.Add(mapId))
            {
                ISFSObject map = Find(Setup().GetSFSArray("campaignMaps"), "id", mapId) ?? new SFSObject();
                foreach (KeyValuePair<string, string> reward in new Dictionary<string, string> { { "coins", "rewardCoins" }, { "cash", "rewardCash" }, { "xp", "rewardXp" } })
                {
                    ISFSObject resource = New("ResourceVO");
                    Fields(resource).PutUtfString("playerId", Text(request, "playerId"));
                    Fields(resource).PutUtfString("resourceType", reward.Key);
                    Fields(resource).PutInt("amount", Number(map, reward.Value));
                    results.AddSFSObject(resource);
                }
            }
            ISFSObject vo = New("ActionResponseVO");
            Fields(vo).PutSFSArray("results", results);
            return vo;
        }

        /// <summary>The clans (ClanVO wire form, each with its members), read from the data on first use.</summary>
        private List<ISFSObject> Clans()
        {
            if (clans == null)
            {
                clans = new List<ISFSObject>();
                ISFSArray list = Fields(ServerData.Load("clans")).GetSFSArray("list");
                for (int i = 0; i < list.Count; i++)
                {
                    clans.Add(list.GetSFSObject(i));
                }
            }
            return clans;
        }

        private ISFSObject Clan(string id)
        {
            return Clans().Find(clan => Text(Fields(clan), "id") == id);
        }

        /// <summary>The clans, with the rank of the clan that the player is a member of (0 for none).</summary>
        private ISFSObject ClanList(string dataType, string playerId)
        {
            SFSArray list = new SFSArray();
            Clans().ForEach(list.AddSFSObject);
            ISFSObject vo = New("ClanListVO");
            Fields(vo).PutUtfString("dataType", dataType);
            Fields(vo).PutSFSArray("list", list);
            ISFSObject own = Clans().Find(clan => Find(Fields(clan).GetSFSArray("members"), "playerId", playerId) != null);
            Fields(vo).PutInt("currentRank", own == null ? 0 : Number(Fields(own), "rank"));
            return vo;
        }

        /// <summary>
        /// The player joins or leaves the clan, or its leader kicks a member (the target), makes
        /// one the leader or gives it new details. A clan that its last member leaves is disbanded.
        /// </summary>
        private void ChangeClan(string change, string id, string playerId, ISFSObject values)
        {
            ISFSObject clan = Clan(id);
            if (clan == null)
            {
                return;
            }
            ISFSObject fields = Fields(clan);
            ISFSArray members = fields.GetSFSArray("members");
            SFSArray kept = new SFSArray();
            string leaving = change == "kickclanmember" ? Text(values, "targetId") : change == "joinclan" || change == "leaveclan" ? playerId : null;
            for (int i = 0; i < members.Count; i++)
            {
                if (Text(Fields(members.GetSFSObject(i)), "playerId") != leaving)
                {
                    kept.AddSFSObject(members.GetSFSObject(i));
                }
            }
            if (change == "joinclan")
            {
                kept.AddSFSObject(Member(playerId));
            }
            if (kept.Count == 0)
            {
                clans.Remove(clan);
                return;
            }
            string leaderId = change == "changeclanleader" ? Text(values, "targetId") : Text(fields, "playerId");
            clans[clans.IndexOf(clan)] = NewClan(change == "updateclan" ? values : fields, id, leaderId, kept);
        }

        /// <summary>A clan with the details of the values (those of createclan or updateclan), its id, leader and members.</summary>
        private static ISFSObject NewClan(ISFSObject values, string id, string leaderId, ISFSArray members)
        {
            values.PutUtfString("id", id);
            values.PutUtfString("playerId", leaderId);
            values.PutSFSArray("members", members);
            values.PutInt("numMembers", members.Count);
            return New("ClanVO", values);
        }

        /// <summary>The one player as a clan member (PlayerAttackInfoVO), from the refresh data.</summary>
        private static ISFSObject Member(string playerId)
        {
            ISFSObject player = Fields(Fields(ServerData.Load("refresh")).GetSFSObject("playerData"));
            ISFSObject member = New("PlayerAttackInfoVO");
            Fields(member).PutUtfString("playerId", playerId);
            Fields(member).PutUtfString("name", Text(player, "avatarName"));
            Fields(member).PutInt("level", Number(player, "level"));
            Fields(member).PutInt("allianceId", Number(player, "allianceId"));
            return member;
        }

        private ISFSObject NewObject(ISFSObject action, ISFSObject values)
        {
            MapObject made = new MapObject();
            made.Type = Text(action, "type");
            made.Id = (nextId++).ToString();
            made.CoreId = Text(values, "coreObjectId");
            made.PlayerId = Text(action, "playerId");
            made.Level = made.Type == "unit" ? UnitLevel(made.CoreId) : 1;
            made.Health = MaxHealth(made.Type, made.CoreId, FindBuildingLevel(made.Type, made.CoreId, made.Level));
            made.Col = Number(values, "colPosition");
            made.Row = Number(values, "rowPosition");
            Objects()[Key(made.Type, made.Id)] = made;

            ISFSObject vo = New("NewObjectVO");
            ISFSObject fields = Fields(vo);
            fields.PutUtfString("id", made.Id);
            fields.PutUtfString("tempId", Text(action, "id"));
            fields.PutUtfString("type", made.Type);
            fields.PutUtfString("coreId", made.CoreId);
            fields.PutUtfString("playerId", made.PlayerId);
            fields.PutInt("col", made.Col);
            fields.PutInt("row", made.Row);
            fields.PutInt("rotation", Number(values, "rotation"));
            fields.PutInt("level", made.Level);
            fields.PutInt("timeStamp", Number(action, "time"));
            // A unit put on the map is ready; one bought into training (-1, -1) is not.
            fields.PutBool("readyToUse", made.Type == "unit" && made.Col != -1 && made.Row != -1);
            return vo;
        }

        private ISFSObject Upgrade(ISFSObject action, ISFSObject values)
        {
            string type = Text(action, "type");
            string id = Text(action, "id");
            ISFSObject vo = New("UpgradeVO");
            ISFSObject fields = Fields(vo);
            fields.PutUtfString("objectType", type);
            fields.PutUtfString("objectId", id);
            fields.PutInt("cost", Number(values, "cost"));

            MapObject building;
            if (Objects().TryGetValue(Key(type, id), out building))
            {
                int level = building.Level + 1;
                ISFSObject levelData = FindBuildingLevel(type, building.CoreId, level);
                fields.PutBool("canUpgrade", level < Number(Core(type, building.CoreId), "maxLevel"));
                if (levelData != null)
                {
                    fields.PutSFSObject("levelData", levelData);
                    building.Level = level;
                    building.Health = MaxHealth(type, building.CoreId, levelData);
                }
            }
            return vo;
        }

        private ISFSObject BuildingLevel(ISFSObject action, ISFSObject values)
        {
            string type = Text(action, "type");
            string id = Text(action, "id");
            int level = Number(values, "level");
            MapObject building;
            ISFSObject vo = null;
            if (Objects().TryGetValue(Key(type, id), out building))
            {
                vo = FindBuildingLevel(type, building.CoreId, level);
            }
            if (vo == null)
            {
                vo = New("BuildingLevelVO");
                Fields(vo).PutUtfString("buildingType", type);
                Fields(vo).PutInt("level", level);
            }
            Fields(vo).PutUtfString("requesteeId", id);
            return vo;
        }

        private ISFSObject Attack(ISFSObject values)
        {
            string targetType = Text(values, "targetType");
            string targetId = Text(values, "targetId");
            ISFSObject vo = New("AttackVO");
            ISFSObject fields = Fields(vo);
            fields.PutUtfString("attackerType", Text(values, "attackerType"));
            fields.PutUtfString("attackerId", Text(values, "attackerId"));
            fields.PutUtfString("targetType", targetType);
            fields.PutUtfString("targetId", targetId);

            SFSArray targets = new SFSArray();
            MapObject attacker;
            MapObject target;
            float baseDamage = 0f;
            if (Objects().TryGetValue(Key(Text(values, "attackerType"), Text(values, "attackerId")), out attacker)
                && Objects().TryGetValue(Key(targetType, targetId), out target))
            {
                targets.AddSFSObject(Hit("AttackTargetVO", attacker.PlayerId, target, Damage(attacker, targetType)));
                baseDamage = BaseDamage(target.MapId);
            }
            fields.PutFloat("baseDamage", baseDamage);
            fields.PutSFSArray("targets", targets);
            return vo;
        }

        /// <summary>
        /// The turrets of the absent defender, which the client leaves to its server (a remote
        /// TurretObject waits for the server's AttackVO; the player who sends the actions fires
        /// their own): each fires at the nearest unit of another player on its map within its
        /// attack radius, once per attack cooldown, for its level's attack.
        /// </summary>
        private void Defend(List<ServerMessage> replies, string playerId)
        {
            int time = Now();
            foreach (MapObject turret in Objects().Values.Where(o => o.Type == "contributor" && o.PlayerId != playerId && o.Health > 0 && time >= o.NextAttack).ToList())
            {
                ISFSObject core = Core(turret.Type, turret.CoreId);
                int radius = LevelStat(turret, "contributorRadius", "attackRadius");
                MapObject target = Objects().Values
                    .Where(o => (o.Type == "unit" || o.Type == "avatar") && o.Health > 0 && o.MapId == turret.MapId && o.PlayerId != turret.PlayerId)
                    .OrderBy(o => Distance(o, turret)).FirstOrDefault(o => Distance(o, turret) <= radius);
                if (Number(core, "attack") <= 0 || target == null)
                {
                    continue;
                }
                turret.NextAttack = time + Number(core, "attackCooldown");
                SFSObject shot = new SFSObject();
                shot.PutUtfString("attackerType", turret.Type);
                shot.PutUtfString("attackerId", turret.Id);
                shot.PutUtfString("targetType", target.Type);
                shot.PutUtfString("targetId", target.Id);
                replies.Add(Reply(Attack(shot)));
            }
        }

        private static double Distance(MapObject a, MapObject b)
        {
            return Math.Sqrt((a.Col - b.Col) * (a.Col - b.Col) + (a.Row - b.Row) * (a.Row - b.Row));
        }

        /// <summary>
        /// An AI encounter (player "0", of another alliance) on the player's map for the setup's
        /// battle time: a unit of each of the setup's unit types, at its first level, on the free
        /// tiles nearest the headquarters; its units join the attack model, where the client,
        /// which drives them on the player's map, sends their attacks and the player's turrets'.
        /// </summary>
        private ISFSObject Encounter(string mapId)
        {
            ISFSObject setup = Setup();
            ISFSObject map = Fields(Base(mapId));
            // The AI plays for the first alliance of the setup that is not the base's.
            ISFSObject alliance = Items(setup.GetSFSArray("alliances")).First(a => Number(a, "id") != Number(map, "allianceId"));
            ISFSObject player = New("MapPlayerVO");
            Fields(player).PutUtfString("playerId", "0");
            Fields(player).PutUtfString("name", Text(alliance, "name"));
            Fields(player).PutInt("allianceId", Number(alliance, "id"));
            ISFSObject vo = New("EncounterVO");
            ISFSObject fields = Fields(vo);
            fields.PutUtfString("playerId", "0");
            fields.PutUtfString("playerMapId", Text(map, "id"));
            fields.PutSFSObject("mapPlayer", player);
            fields.PutInt("duration", Number(setup, "offlineBattleTime"));
            SFSArray units = new SFSArray();
            ISFSArray types = setup.GetSFSArray("units");
            for (int i = 0; i < types.Count; i++)
            {
                ISFSObject core = Fields(types.GetSFSObject(i));
                MapObject placed = FreeTile(map);
                placed.Type = "unit";
                placed.Id = (nextId++).ToString();
                placed.CoreId = Text(core, "id");
                placed.PlayerId = "0";
                placed.Level = 1;
                placed.Health = Number(core, "maxHealth");
                Objects()[Key(placed.Type, placed.Id)] = placed;

                ISFSObject unit = New("PlayerUnitVO");
                foreach (KeyValuePair<string, string> text in new Dictionary<string, string> { { "id", placed.Id }, { "unitId", placed.CoreId }, { "playerId", placed.PlayerId }, { "playerMapId", placed.MapId } })
                {
                    Fields(unit).PutUtfString(text.Key, text.Value);
                }
                // Whole, on its tile, at its first level, with its type's action points and ammunition.
                foreach (KeyValuePair<string, int> number in new Dictionary<string, int> { { "level", placed.Level }, { "colPosition", placed.Col }, { "rowPosition", placed.Row },
                    { "health", placed.Health }, { "actionPoints", Number(core, "maxActionPoints") }, { "ammo", Number(core, "ammoQuantity") } })
                {
                    Fields(unit).PutInt(number.Key, number.Value);
                }
                units.AddSFSObject(unit);
            }
            fields.PutSFSArray("units", units);
            return vo;
        }

        /// <summary>
        /// The free tile of the map nearest its headquarters, out of its border: no standing
        /// object of the map is as near to it as the object's size.
        /// </summary>
        private MapObject FreeTile(ISFSObject map)
        {
            string mapId = Text(map, "id");
            int border = Number(map, "attackBorder");
            MapObject centre = Objects().Values.First(o => o.MapId == mapId && IsHeadquarters(o));
            Dictionary<MapObject, int> taken = Objects().Values.Where(o => o.MapId == mapId && o.Health > 0 && o.Col >= 0)
                .ToDictionary(o => o, o => Math.Max(Number(Core(o.Type, o.CoreId), "numCols"), Number(Core(o.Type, o.CoreId), "numRows")));
            MapObject free = null;
            for (int col = border; col < Number(map, "numCols") - border; col++)
            {
                for (int row = border; row < Number(map, "numRows") - border; row++)
                {
                    MapObject tile = new MapObject();
                    tile.Col = col;
                    tile.Row = row;
                    tile.MapId = mapId;
                    if ((free == null || Distance(tile, centre) < Distance(free, centre))
                        && !taken.Any(o => Math.Abs(o.Key.Col - col) <= o.Value && Math.Abs(o.Key.Row - row) <= o.Value))
                    {
                        free = tile;
                    }
                }
            }
            return free;
        }

        /// <summary>The AI encounter's units on the map leave it; their ids.</summary>
        private ISFSArray EndEncounter(string mapId)
        {
            SFSArray ids = new SFSArray();
            foreach (MapObject unit in Objects().Values.Where(o => o.MapId == mapId && o.PlayerId == "0").ToList())
            {
                Objects().Remove(Key(unit.Type, unit.Id));
                ids.AddUtfString(unit.Id);
            }
            return ids;
        }

        private ISFSObject UseAbility(ISFSObject action, ISFSObject values)
        {
            string playerId = Text(action, "playerId");
            string abilityId = Text(action, "id");
            int col = Number(values, "col");
            int row = Number(values, "row");
            ISFSObject ability = Find(Setup().GetSFSArray("abilities"), "id", abilityId) ?? new SFSObject();
            int radius = Number(ability, "radius");
            int damage = Number(ability, "damage");
            string targetType = Text(ability, "targetType");

            SFSArray targets = new SFSArray();
            float baseDamage = 0f;
            foreach (MapObject target in Objects().Values)
            {
                int dx = target.Col - col;
                int dy = target.Row - row;
                if (target.PlayerId == playerId || target.Health <= 0 || dx * dx + dy * dy > radius * radius
                    || target.Type == "terrain" || target.Type == "spawnpad"
                    || target.Type != targetType && (target.Type == "avatar" || targetType != string.Empty))
                {
                    continue;
                }
                int hit = ability.GetBool("isPercentage") ? target.Health * damage / 100 : damage;
                targets.AddSFSObject(Hit("AbilityTargetVO", playerId, target, hit));
                baseDamage = BaseDamage(target.MapId);
            }

            ISFSObject vo = New("UseAbilityVO");
            ISFSObject fields = Fields(vo);
            fields.PutUtfString("playerId", playerId);
            fields.PutUtfString("abilityId", abilityId);
            fields.PutInt("col", col);
            fields.PutInt("row", row);
            fields.PutFloat("baseDamage", baseDamage);
            fields.PutSFSArray("targets", targets);
            return vo;
        }

        /// <summary>The player's hit: the target takes the damage; its target value object says what
        /// is left, the star of the setup data when it destroys the headquarters (the upgrade
        /// dependency) or brings the base's damage to the whole, and the loot of a silo or factory
        /// of another player that it destroys.</summary>
        private ISFSObject Hit(string targetVO, string playerId, MapObject target, int damage)
        {
            bool wasStanding = target.Health > 0;
            bool wasWhole = BaseDamage(target.MapId) < 1f;
            target.Health = Math.Max(target.Health - damage, 0);
            ISFSObject vo = New(targetVO);
            ISFSObject fields = Fields(vo);
            ISFSObject setup = Setup();
            if (wasStanding && target.Health == 0 && IsHeadquarters(target))
            {
                fields.PutInt("starTypeAchieved", Number(setup, "hqKillStarType"));
            }
            else if (wasWhole && BaseDamage(target.MapId) >= 1f)
            {
                fields.PutInt("starTypeAchieved", Number(setup, "damageKillStarType"));
            }
            fields.PutUtfString("targetType", target.Type);
            fields.PutUtfString("targetId", target.Id);
            fields.PutInt("damage", damage);
            fields.PutInt("health", target.Health);
            if (wasStanding && target.Health == 0 && target.PlayerId != playerId && (target.Type == "silo" || target.Type == "factory"))
            {
                fields.PutSFSObject("additionalLoot", Loot(target));
            }
            return vo;
        }

        /// <summary>
        /// What a silo or factory of another player's base holds, as the client reckons it
        /// (SiloObject.CalculateAvailable, FactoryObject.GetLootAvailble): a silo, its capacity's
        /// share of the base's lootable resource above its level's limit, a factory, what it has
        /// produced (the owner's avatar's collect bonus aside); each at the setup's loot percentage.
        /// </summary>
        private ISFSObject Loot(MapObject building)
        {
            ISFSObject setup = Setup();
            ISFSObject map = Fields(Base(building.MapId));
            ISFSObject core = Core(building.Type, building.CoreId);
            string resource;
            int held;
            if (building.Type == "silo")
            {
                resource = Text(core, "resource");
                ISFSObject lootable = map.GetSFSObject("lootableResources") ?? new SFSObject();
                ISFSObject level = Find(setup.GetSFSArray("levels"), "level", Text(lootable, "level")) ?? new SFSObject();
                int above = Math.Max(0, Number(lootable, resource) - Number(level, resource + "Limit"));
                int capacity = Objects().Values.Where(o => o.MapId == building.MapId && o.Type == "silo" && Text(Core(o.Type, o.CoreId), "resource") == resource)
                    .Sum(o => LevelStat(o, "siloCapacity", "capacity"));
                held = (int)Math.Floor(above * ((float)LevelStat(building, "siloCapacity", "capacity") / capacity));
            }
            else
            {
                resource = Text(core, "producedResource");
                ISFSObject factory = Find(map.GetSFSArray("factories"), "id", building.Id) ?? new SFSObject();
                int start = Number(factory, "productionStartTime");
                int time = Number(factory, "productionTime");
                held = Now() >= start + time ? Number(factory, "quantityMax") : (int)Math.Floor((float)(Now() - start) / time * Number(factory, "quantityMax"));
            }
            // The setup's siloLootPercentage or factoryLootPercentage.
            SFSObject loot = new SFSObject();
            loot.PutInt(resource, (int)Math.Floor(held * Convert.ToSingle(setup.GetData(building.Type + "LootPercentage").Data)));
            return loot;
        }

        /// <summary>
        /// The damage of a base, as the local server reckons it for a campaign map: the share of
        /// the health of its factories and silos, the headquarters left out, that is lost.
        /// </summary>
        private float BaseDamage(string mapId)
        {
            List<MapObject> buildings = Objects().Values.Where(o => o.MapId == mapId && (o.Type == "factory" || o.Type == "silo") && !IsHeadquarters(o)).ToList();
            float total = buildings.Sum(o => MaxHealth(o.Type, o.CoreId, FindBuildingLevel(o.Type, o.CoreId, o.Level)));
            return total == 0f ? 0f : 1f - buildings.Sum(o => o.Health) / total;
        }

        /// <summary>Whether the object is the headquarters (the setup data's upgrade dependency).</summary>
        private static bool IsHeadquarters(MapObject building)
        {
            ISFSObject setup = Setup();
            return building.Type == Text(setup, "upgradeDependencyType") && building.CoreId == Text(setup, "upgradeDependencyId");
        }

        /// <summary>A unit's or avatar's attack against units or buildings, a contributor's at its
        /// level, a trap's.</summary>
        private int Damage(MapObject attacker, string targetType)
        {
            ISFSObject core = Core(attacker.Type, attacker.CoreId);
            switch (attacker.Type)
            {
                case "unit":
                case "avatar":
                    return Number(core, targetType == "unit" || targetType == "avatar" ? "attackVsUnit" : "attackVsBuilding");
                case "contributor":
                    return LevelStat(attacker, "contributorAttack", "attack");
                default:
                    return Number(core, "attack");
            }
        }

        /// <summary>A building's value at its level (building level data), else its core data's.</summary>
        private static int LevelStat(MapObject building, string levelKey, string coreKey)
        {
            ISFSObject level = FindBuildingLevel(building.Type, building.CoreId, building.Level);
            return level != null && Number(Fields(level), levelKey) > 0 ? Number(Fields(level), levelKey) : Number(Core(building.Type, building.CoreId), coreKey);
        }

        private ISFSObject Deploy(ISFSObject values)
        {
            ISFSObject unitData = values.GetSFSObject("unitData");
            ISFSObject unit = Fields(unitData);
            unit.PutUtfString("uniqueId", "deployedUnit" + (++deployCount));

            MapObject placed = new MapObject();
            placed.Type = Text(unitData, "type").EndsWith("PlayerAvatarVO") ? "avatar" : "unit";
            placed.Id = Text(unit, "id");
            placed.CoreId = Text(unit, placed.Type + "Id");
            placed.PlayerId = Text(unit, "playerId");
            placed.Level = Number(unit, "level");
            placed.Health = Number(unit, "health");
            placed.Col = Number(values, "colPosition");
            placed.Row = Number(values, "rowPosition");
            placed.MapId = Text(unit, "playerMapId");
            Objects()[Key(placed.Type, placed.Id)] = placed;
            deployed[Key(placed.Type, placed.Id)] = unitData;

            ISFSObject vo = New("DeployVO");
            Fields(vo).PutSFSObject("objectData", unitData);
            Fields(vo).PutSFSObject("playerData", values.GetSFSObject("playerData"));
            return vo;
        }

        /// <summary>The player's deployed units leave the map.</summary>
        private ISFSObject Recall(string playerId)
        {
            SFSArray units = new SFSArray();
            foreach (KeyValuePair<string, ISFSObject> unit in new List<KeyValuePair<string, ISFSObject>>(deployed))
            {
                if (Text(Fields(unit.Value), "playerId") == playerId)
                {
                    units.AddSFSObject(unit.Value);
                    deployed.Remove(unit.Key);
                    Objects().Remove(unit.Key);
                }
            }
            ISFSObject vo = New("RecallVO");
            Fields(vo).PutUtfString("playerId", playerId);
            Fields(vo).PutSFSArray("units", units);
            return vo;
        }

        /// <summary>The territories (all, or those asked for) with their owners.</summary>
        private ISFSObject Territories(ICollection<string> ids)
        {
            ISFSObject vo = ServerData.Load("territories");
            ISFSArray all = Fields(vo).GetSFSArray("data");
            SFSArray asked = new SFSArray();
            for (int i = 0; i < all.Count; i++)
            {
                ISFSObject territory = Fields(all.GetSFSObject(i));
                int owner;
                if (territoryOwners.TryGetValue(Text(territory, "id"), out owner))
                {
                    // Its battle is over.
                    territory.PutInt("allianceId", owner);
                    territory.PutBool("alertMode", false);
                }
                if (ids == null || ids.Count == 0 || ids.Contains(Text(territory, "id")))
                {
                    asked.AddSFSObject(all.GetSFSObject(i));
                }
            }
            Fields(vo).PutSFSArray("data", asked);
            return vo;
        }

        /// <summary>A territory's owner, in control while no battle runs, and the players on its map.</summary>
        private ISFSObject TerritoryInfo(string territoryId)
        {
            int owner = TerritoryOwner(territoryId);
            ISFSObject vo = New("TerritoryInfoVO");
            ISFSObject fields = Fields(vo);
            fields.PutUtfString("territoryId", territoryId);
            fields.PutInt("allianceId", owner);
            fields.PutInt("controlAllianceId", owner);
            string mapId = Text(TerritoryMap(territoryId) ?? new SFSObject(), "id");
            fields.PutInt("playerCount", Objects().Values.Where(o => o.MapId == mapId).Select(o => o.PlayerId).Distinct().Count());
            return vo;
        }

        /// <summary>
        /// The end of a territory's battle: the alliance of a unit standing on the control point
        /// takes the territory, else its owner keeps it.
        /// </summary>
        private ISFSObject EndTerritoryBattle(string mapId)
        {
            ISFSObject map = Fields(Base(mapId));
            string territoryId = Text(Fields(map.GetSFSObject("territoryData")), "allianceTerritoryId");
            int owner = TerritoryOwner(territoryId);
            MapObject holder = Objects().Values.FirstOrDefault(o => o.MapId == mapId && o.Health > 0 && (o.Type == "unit" || o.Type == "avatar")
                && o.Col == Number(map, "controlPointX") && o.Row == Number(map, "controlPointY"));
            ISFSObject player = holder == null ? null : Player(holder.PlayerId);
            ISFSObject vo = New("TerritoryBattleVO");
            ISFSObject fields = Fields(vo);
            fields.PutUtfString("territoryId", territoryId);
            fields.PutInt("oldAllianceId", owner);
            fields.PutInt("allianceId", player != null ? Number(player, "allianceId") : owner);
            fields.PutUtfString("playerId", player != null ? Text(player, "playerId") : string.Empty);
            fields.PutUtfString("playerName", player != null ? Text(player, "name") : string.Empty);
            // The player whose unit holds the point wins the territory's rewards.
            ISFSArray rewards = Find(Fields(ServerData.Load("territories")).GetSFSArray("data"), "id", territoryId)?.GetSFSArray("rewards");
            fields.PutSFSArray("rewards", player != null && rewards != null ? rewards : new SFSArray());
            territoryOwners[territoryId] = Number(fields, "allianceId");
            return vo;
        }

        /// <summary>
        /// The territory that the player's alliance may attack (another alliance's, not a home
        /// base, next to one of its own) or, defending, its own under attack; else none ("").
        /// </summary>
        private string MatchedTerritory(string playerId, bool defending)
        {
            int allianceId = Number(Player(playerId) ?? new SFSObject(), "allianceId");
            List<ISFSObject> territories = Items(Fields(Territories(null)).GetSFSArray("data")).ToList();
            List<string> own = territories.Where(territory => Number(territory, "allianceId") == allianceId).Select(territory => Text(territory, "id")).ToList();
            ISFSObject matched = territories.FirstOrDefault(territory => defending
                ? own.Contains(Text(territory, "id")) && territory.GetBool("alertMode")
                : !own.Contains(Text(territory, "id")) && !territory.GetBool("isBase") && Enumerable.Range(0, territory.GetSFSArray("connectedTerritories").Count)
                    .Any(i => own.Contains(territory.GetSFSArray("connectedTerritories").GetElementAt(i).ToString())));
            return matched == null ? string.Empty : Text(matched, "id");
        }

        /// <summary>The player (MapPlayerVO fields) of the bases' players lists, in the alliance they changed to, or null.</summary>
        private ISFSObject Player(string playerId)
        {
            ISFSObject player = Bases.Select(name => Find(Fields(ServerData.Load(name)).GetSFSArray("players"), "playerId", playerId)).FirstOrDefault(found => found != null);
            if (player != null)
            {
                Ally(player, "playerId");
            }
            return player;
        }

        /// <summary>The alliance that the player named by the key changed to, in place of the data's,
        /// and so for each of the players list, if there is one.</summary>
        private void Ally(ISFSObject fields, string key)
        {
            int allianceId;
            if (alliances.TryGetValue(Text(fields, key), out allianceId))
            {
                fields.PutInt("allianceId", allianceId);
            }
            foreach (ISFSObject player in Items(fields.GetSFSArray("players")))
            {
                Ally(player, "playerId");
            }
        }

        /// <summary>The alliance that holds the territory now.</summary>
        private int TerritoryOwner(string territoryId)
        {
            return Number(Find(Fields(Territories(null)).GetSFSArray("data"), "id", territoryId), "allianceId");
        }

        /// <summary>The fields of the base whose territory data names the territory, or null.</summary>
        private static ISFSObject TerritoryMap(string territoryId)
        {
            return Bases.Select(name => Fields(ServerData.Load(name))).FirstOrDefault(map => map.GetSFSObject("territoryData") != null
                && Text(Fields(map.GetSFSObject("territoryData")), "allianceTerritoryId") == territoryId);
        }

        /// <summary>The player's units that their base keeps off the map (-1, -1): the transporter's.</summary>
        private static ISFSArray Undeployed(ISFSObject own)
        {
            SFSArray units = new SFSArray();
            ISFSArray all = own == null ? null : Fields(own).GetSFSArray("units");
            for (int i = 0; all != null && i < all.Count; i++)
            {
                if (Number(Fields(all.GetSFSObject(i)), "colPosition") < 0)
                {
                    units.AddSFSObject(all.GetSFSObject(i));
                }
            }
            return units;
        }

        private Dictionary<string, MapObject> Objects()
        {
            if (objects != null)
            {
                return objects;
            }
            objects = new Dictionary<string, MapObject>();
            Read(Bases.Select(name => Fields(ServerData.Load(name))));
            return objects;
        }

        /// <summary>The objects of the bases (their fields) as their data holds them, in place of those
        /// on their maps; a building keeps the level that its upgrades reached, at that level's health.</summary>
        private void Read(IEnumerable<ISFSObject> maps)
        {
            foreach (ISFSObject map in maps)
            {
                Dictionary<string, MapObject> before = new Dictionary<string, MapObject>();
                foreach (string key in Objects().Where(o => o.Value.MapId == Text(map, "id")).Select(o => o.Key).ToList())
                {
                    before[key] = objects[key];
                    objects.Remove(key);
                }
                foreach (KeyValuePair<string, string> list in Lists)
                {
                    ISFSArray items = map.GetSFSArray(list.Value);
                    for (int i = 0; items != null && i < items.Count; i++)
                    {
                        ISFSObject item = Fields(items.GetSFSObject(i));
                        MapObject known = new MapObject();
                        known.Type = list.Key;
                        known.Id = Text(item, "id");
                        known.CoreId = Text(item, list.Key + "Id");
                        known.PlayerId = Text(item, "playerId");
                        known.Level = item.ContainsKey("upgradeLevel") ? Number(item, "upgradeLevel") : Number(item, "level");
                        known.Health = Number(item, "health");
                        known.Col = Number(item, "colPosition");
                        known.Row = Number(item, "rowPosition");
                        known.MapId = Text(map, "id");
                        MapObject upgraded;
                        if (before.TryGetValue(Key(known.Type, known.Id), out upgraded) && upgraded.Level > known.Level)
                        {
                            known.Level = upgraded.Level;
                            known.Health = MaxHealth(known.Type, known.CoreId, FindBuildingLevel(known.Type, known.CoreId, known.Level));
                        }
                        objects[Key(known.Type, known.Id)] = known;
                    }
                }
            }
        }

        /// <summary>The other players' bases, territories' maps aside, each as its owner
        /// (AttackListPlayerInfoVO), offline as the absent defender is.</summary>
        private ISFSArray Targets(string playerId)
        {
            SFSArray targets = new SFSArray();
            foreach (ISFSObject map in Bases.Select(name => Fields(ServerData.Load(name))).Where(map => Text(map, "playerId") != playerId && map.GetSFSObject("territoryData") == null))
            {
                ISFSObject owner = Player(Text(map, "playerId")) ?? new SFSObject();
                ISFSObject target = New("AttackListPlayerInfoVO");
                Fields(target).PutUtfString("playerId", Text(map, "playerId"));
                Fields(target).PutUtfString("playerMapId", Text(map, "id"));
                Fields(target).PutUtfString("avatarName", Text(owner, "name"));
                Fields(target).PutInt("allianceId", Number(owner, "allianceId"));
                targets.AddSFSObject(target);
            }
            return targets;
        }

        /// <summary>The base with that map id, else the first (the local player's, for "0").</summary>
        private static ISFSObject Base(string mapId)
        {
            return BaseWhere("id", mapId) ?? ServerData.Load(Bases[0]);
        }

        /// <summary>The first base whose field has that value, or null.</summary>
        private static ISFSObject BaseWhere(string field, string value)
        {
            return Bases.Select(ServerData.Load).FirstOrDefault(map => Text(Fields(map), field) == value);
        }

        /// <summary>The base asked for: the player's own with its buildings' levels reached; on another
        /// player's base the asking player's avatar and undeployed units (-1, -1 on their own base)
        /// come along, for the transporter.</summary>
        private ISFSObject MapData(ISFSObject asked)
        {
            ISFSObject map = Base(Text(asked, "playerMapId"));
            string playerId = Text(asked, "playerId");
            ISFSObject own = OwnBase(playerId);
            if (own == null)
            {
                return map;
            }
            // The player's army: the population of their units that their base keeps off the
            // map, and of those on this map.
            Fields(map).PutInt("population", Population(Fields(own).GetSFSArray("units"), playerId, false));
            Fields(map).PutInt("defensePopulation", Population(Fields(map).GetSFSArray("units"), playerId, true));
            if (Text(Fields(map), "playerId") == playerId)
            {
                Upgraded(map);
                // On their own base, the next AI encounter comes after the setup's encounter interval.
                ISFSObject encounter = New("PlayerEncounterVO");
                Fields(encounter).PutInt("timeTillStart", Number(Setup(), "encounterInterval"));
                Fields(map).PutSFSObject("playerEncounter", encounter);
                return map;
            }
            foreach (string list in new[] { "avatars", "units" })
            {
                ISFSArray carried = Fields(map).GetSFSArray(list) ?? new SFSArray();
                Fields(map).PutSFSArray(list, carried);
                ISFSArray ownList = list == "avatars" ? Fields(own).GetSFSArray(list) : Undeployed(own);
                for (int i = 0; ownList != null && i < ownList.Count; i++)
                {
                    carried.AddSFSObject(ownList.GetSFSObject(i));
                }
            }
            return map;
        }

        /// <summary>The base's buildings at the levels that their upgrades reached since the server
        /// read it, with their health at those levels.</summary>
        private void Upgraded(ISFSObject map)
        {
            foreach (KeyValuePair<string, string> list in Lists)
            {
                foreach (ISFSObject item in Items(Fields(map).GetSFSArray(list.Value)))
                {
                    MapObject known;
                    if (item.ContainsKey("upgradeLevel") && Objects().TryGetValue(Key(list.Key, Text(item, "id")), out known) && known.Level > Number(item, "upgradeLevel"))
                    {
                        item.PutInt("upgradeLevel", known.Level);
                        item.PutInt("health", known.Health);
                        item.PutInt("healthMax", known.Health);
                    }
                }
            }
        }

        /// <summary>The population (setup data) of the player's units of the list, on the map or off it (-1, -1).</summary>
        private static int Population(ISFSArray units, string playerId, bool onMap)
        {
            int population = 0;
            for (int i = 0; units != null && i < units.Count; i++)
            {
                ISFSObject unit = Fields(units.GetSFSObject(i));
                if (Text(unit, "playerId") == playerId && (Number(unit, "colPosition") >= 0) == onMap)
                {
                    population += Number(Core("unit", Text(unit, "unitId")), "population");
                }
            }
            return population;
        }

        /// <summary>The player's own base, or null.</summary>
        private static ISFSObject OwnBase(string playerId)
        {
            return BaseWhere("playerId", playerId);
        }

        /// <summary>The MatchedPlayerMapVO that names a base and its owner.</summary>
        private static ISFSObject Matched(ISFSObject map)
        {
            ISFSObject vo = New("MatchedPlayerMapVO");
            Fields(vo).PutUtfString("playerMapId", Text(Fields(map), "id"));
            Fields(vo).PutUtfString("targetPlayerId", Text(Fields(map), "playerId"));
            return vo;
        }

        /// <summary>The account's refresh data: its own file (refresh.userId) where it has one, else the one
        /// player's.</summary>
        private static ISFSObject Refresh(string userId)
        {
            return ServerData.Load(ServerData.Exists("refresh." + userId) ? "refresh." + userId : "refresh");
        }

        /// <summary>The fields of the setup data, read anew, so that replies never share objects.</summary>
        private static ISFSObject Setup()
        {
            return Fields(ServerData.Load("setup"));
        }

        /// <summary>The fields of a core object of the setup data (an empty object if there is none).</summary>
        private static ISFSObject Core(string type, string coreId)
        {
            string list;
            if (!Lists.TryGetValue(type, out list))
            {
                return new SFSObject();
            }
            return Find(Setup().GetSFSArray(list), "id", coreId) ?? new SFSObject();
        }

        /// <summary>The BuildingLevelVO (wire form) of a building at a level, or null.</summary>
        private static ISFSObject FindBuildingLevel(string type, string coreId, int level)
        {
            ISFSArray levels = Setup().GetSFSArray("buildingLevels");
            for (int i = 0; levels != null && i < levels.Count; i++)
            {
                ISFSObject fields = Fields(levels.GetSFSObject(i));
                if (Text(fields, "buildingType") == type && Text(fields, "buildingId") == coreId && Number(fields, "level") == level)
                {
                    return levels.GetSFSObject(i);
                }
            }
            return null;
        }

        /// <summary>The health of the level data (BuildingLevelVO wire form, or null), else the core object's.</summary>
        private static int MaxHealth(string type, string coreId, ISFSObject levelData)
        {
            if (levelData != null && Number(Fields(levelData), "health") > 0)
            {
                return Number(Fields(levelData), "health");
            }
            return Number(Core(type, coreId), "maxHealth");
        }

        /// <summary>The player's level of a unit (refresh data), 1 if it has none.</summary>
        private static int UnitLevel(string unitId)
        {
            ISFSObject levels = Find(Fields(ServerData.Load("refresh")).GetSFSArray("unitLevels"), "unitId", unitId);
            return levels != null ? Number(levels, "level") : 1;
        }

        /// <summary>The fields of the first value object of the list whose key has the value.</summary>
        private static ISFSObject Find(ISFSArray list, string key, string value)
        {
            return Items(list).FirstOrDefault(fields => Text(fields, key) == value);
        }

        /// <summary>The fields of each value object of the list (none for no list).</summary>
        private static IEnumerable<ISFSObject> Items(ISFSArray list)
        {
            for (int i = 0; list != null && i < list.Count; i++)
            {
                yield return Fields(list.GetSFSObject(i));
            }
        }

        private static ServerMessage Reply(ISFSObject vo)
        {
            SFSObject parameters = new SFSObject();
            parameters.PutSFSObject("response", vo);
            return new ServerMessage("transmit", parameters);
        }

        private static ISFSObject New(string name)
        {
            return New(name, new SFSObject());
        }

        private static ISFSObject New(string name, ISFSObject fields)
        {
            SFSObject vo = new SFSObject();
            vo.PutSFSObject(string.Empty, fields);
            vo.PutUtfString("type", VoNamespace + name);
            return vo;
        }

        private static ISFSObject Fields(ISFSObject vo)
        {
            return vo.GetSFSObject(string.Empty);
        }

        private static string Key(string type, string id)
        {
            return type + ":" + id;
        }

        private static string Text(ISFSObject data, string key)
        {
            SFSDataWrapper value = data.GetData(key);
            return value == null || value.Data == null ? string.Empty : value.Data.ToString();
        }

        private static int Number(ISFSObject data, string key)
        {
            SFSDataWrapper value = data.GetData(key);
            return value == null || value.Data == null ? 0 : Convert.ToInt32(value.Data);
        }

        /// <summary>The server's clock: the wall clock when the server was made, plus the engine's
        /// seconds since, so that the frames a test runs pass on the server too.</summary>
        private int Now()
        {
            return (int)(epoch + (long)Time.realtimeSinceStartup);
        }
    }
}
