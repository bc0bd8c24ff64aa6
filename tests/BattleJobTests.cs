using System.Linq;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The player's battles from the loaded base: a match against another player's base (found,
    /// fought with the army and an ability, ended, and home again; listed, boosted and next), and
    /// territory control.
    /// </summary>
    public class BattleJobTests : GameTest
    {
        [Fact]
        public void BestMatchTakesTheArmyToTheRivalsBaseWhereItFightsAndComesHomeWithTheServersResult()
        {
            Boot();
            Tap(InterfaceController.HUD.battleButton);
            Assert.True(InterfaceController.Battle.IsOpen());
            Assert.Equal(L.S("uiBattleText"), Text(InterfaceController.Battle, "bg/topbar/displayTxt"));
            Tap(InterfaceController.Battle.transform.Find("bg/ScreenHalves/MultiplayerTargets/findAMatchPanel/findMatchButton").GetComponent<Button>());

            // The rival's base (stubs/Server/Data/enemybase.json), the battle's cost paid (setup's
            // enterBattleCost), the army and the avatar in the attack buffer; the HUD shows the coins
            // to loot, half of the 100 that the headquarters produced and half of the silo's 2000
            // above the rival level's limit (setup's loot percentages), once the camera has toured
            // the silo that holds some.
            Assert.True(EngineLoop.RunUntil(() => MapManager.GetMapPlayerId() == "2" && !GameManager.UI.IsLoadingScreen(), 10f));
            EngineLoop.Run(4f);
            Assert.InRange(GameManager.Camera.cameraHeight, GameManager.Camera.MinCamHeight, GameManager.Camera.MaxCamHeight);
            Assert.Equal(new[] { "FactoryObject 21,21", "SiloObject 26,21", "TurretObject 17,21" }, MapObjects());
            Assert.Equal("4980", InterfaceController.HUD.coinDisplay.text.text);
            Assert.Equal("1050", InterfaceController.HUD.objectivesCoinsText.text);
            Assert.True(InterfaceController.AttackBuffer.IsOpen());
            Assert.Equal(3, GameManager.GetTransporterUnits().Length);
            Assert.All(InterfaceController.AttackBuffer.GetComponentsInChildren<AttackBufferItem>(true), item => Assert.True(item.gameObject.activeSelf));

            // Each tap on the border drops the selected one, troops first, and they parachute in.
            DeployArmy();
            Assert.Equal(new[] { "AvatarObject 1,22", "FactoryObject 21,21", "SiloObject 26,21", "TurretObject 17,21", "UnitObject 1,20", "UnitObject 1,21" }, MapObjects());
            Assert.Empty(GameManager.GetTransporterUnits());
            Assert.True(InterfaceController.HUD.abilityDisplay.IsActive);

            // The air strike hits defences: aimed at open ground it is refused with its message
            // and costs nothing; on the turret it costs its cash and does its damage (setup.json).
            AbilityDisplayButton ability = InterfaceController.HUD.abilityDisplay.GetComponentInChildren<AbilityDisplayButton>();
            Button airStrike = ability.useButton;
            Tap(airStrike);
            TapTile(30, 30);
            Assert.Contains("No Defence here", InterfaceController.Map.GetComponentsInChildren<MapFloatingText>().Select(t => t.text.text));
            Assert.Equal(100, ResourceManager.GetResource("cash"));
            EngineLoop.Run(0.5f);
            Tap(airStrike);
            Text usage = InterfaceController.HUD.abilityDisplay.usageText;
            Assert.Equal(L.S("uiAbilityUsage_Air Strike"), usage.text);
            Assert.True(usage.gameObject.activeInHierarchy);
            TapTile(17, 21);
            EngineLoop.Run(2f);
            Assert.False(usage.gameObject.activeInHierarchy);
            GridObject turret = MapManager.FindGridObject("contributor", "22");
            Assert.Equal(700, turret.GetHealth());
            Assert.Equal(95, ResourceManager.GetResource("cash"));

            // Its button cools down and offers the skip, for the share of its skip cost (10 cash)
            // that the cooldown has left; confirmed, the skip pays what is left then, and the strike
            // is ready again at its cost.
            Assert.False(airStrike.gameObject.activeSelf);
            Assert.True(ability.skipButton.gameObject.activeSelf);
            Assert.Equal(ability.playerData.GetSkipCost().ToString(), ability.costText.text);
            Tap(ability.skipButton);
            Assert.True(InterfaceController.PurchaseConfirm.IsOpen());
            int skipCost = ability.playerData.GetSkipCost();
            Tap(InterfaceController.PurchaseConfirm.buyButton);
            Assert.Equal(95 - skipCost, ResourceManager.GetResource("cash"));
            Assert.True(airStrike.gameObject.activeSelf);
            Assert.Equal("5", ability.costText.text);
            // The second strike is a clone of its own, and does its damage again.
            Tap(airStrike);
            TapTile(17, 21);
            EngineLoop.Run(2f);
            Assert.Equal(600, turret.GetHealth());

            // The tank, sent at the headquarters, walks into the turret's range and destroys it;
            // the turret fires back for its level's attack; the server's result is the HQ's star and
            // its loot.
            UnitObject tank = (UnitObject)MapManager.FindGridObject("unit", "11");
            TapTile(1, 21);
            EngineLoop.Run(0.5f);
            TapTile(21, 21);
            GridObject hq = MapManager.FindGridObject("factory", "21");
            Assert.True(EngineLoop.RunUntil(() => MapManager.GetStarsAwarded() == 1, 60f));
            Assert.True(hq.IsDead());
            Assert.NotEqual(1, tank.GetCol());
            Assert.Equal(0, (400 - tank.GetHealth()) % 40);
            Assert.True(tank.GetHealth() < 400);
            Assert.Equal(5030, ResourceManager.GetResource("coins"));

            // The avatar, sent at the silo, damages the base: the HUD shows the share of its
            // factories' and silos' health lost, the headquarters left out (30 of the silo's 600).
            TapTile(1, 22);
            EngineLoop.Run(0.5f);
            TapTile(26, 21);
            Assert.True(EngineLoop.RunUntil(() => InterfaceController.HUD.damageDisplay.text.text != "0", 30f));
            Assert.Equal("5", InterfaceController.HUD.damageDisplay.text.text);

            // Leaving ends the battle; the server's end of it opens the victory summary with the
            // coins looted and the troops used and counts the win once, and home is the base again
            // with the army back in the transporter.
            int victories = PlayerPrefs.GetInt("Victories");
            Tap(InterfaceController.HUD.leaveBattleButton);
            Tap(InterfaceController.ConfirmAction.confirmButton);
            Assert.True(EngineLoop.RunUntil(() => InterfaceController.BattleVictory.IsOpen(), 5f));
            Assert.Equal(victories + 1, PlayerPrefs.GetInt("Victories"));
            Assert.False(InterfaceController.BattleDefeat.IsOpen());
            Assert.Equal("50", InterfaceController.BattleVictory.coinsText.text);
            Assert.Equal(new[] { "x1", "x1" }, InterfaceController.BattleVictory.GetComponentsInChildren<BattleSummaryUnit>().Select(u => u.countText.text));
            Tap(InterfaceController.BattleVictory.closeButton);
            Assert.True(EngineLoop.RunUntil(() => MapManager.GetMapPlayerId() == "1" && !GameManager.UI.IsLoadingScreen(), 10f));
            Assert.Equal(new[] { "AvatarObject 26,17", "ContributorObject 27,26", "ContributorObject 33,21", "FactoryObject 16,27", "FactoryObject 21,21", "FactoryObject 21,27", "SiloObject 26,21", "SiloObject 30,21", "SpawnPadObject 30,16", "TurretObject 17,21", "UnitObject 20,17", "UnitObject 23,17" }, MapObjects());
            Assert.Equal(2, GameManager.GetTransporterUnits().Length);
            // The rival's loot goes from the HUD.
            Assert.True(EngineLoop.RunUntil(() => !InterfaceController.HUD.objectivesCoinsText.gameObject.activeInHierarchy, 5f));
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void TerritoryNextToTheAlliancesIsAttackedOnItsMapAndTakenByTheUnitHoldingItsControlPoint()
        {
            Boot();
            Tap(InterfaceController.HUD.territoryControlButton);
            DialogTerritoryControl map = InterfaceController.TerritoryControl;
            Assert.True(map.IsOpen());

            // The server's territories (stubs/Server/Data/territories.json), their alliances'
            // counts and scores, and the one that the player's alliance can attack.
            Territory[] territories = map.GetComponentsInChildren<Territory>();
            Assert.Equal(new[] { "Blue Harbour", "Green Valley", "Red Ridge", "Red Fort" }, territories.Select(t => t.nameText.text));
            Assert.Equal(new[] { "Blue Alliance 2 70", "Red Alliance 2 70" }, map.GetComponentsInChildren<TerritoryAllianceDetails>().Select(a => a.nameText.text + " " + a.countText.text + " " + a.scoreText.text));
            Assert.Equal(new[] { "Red Ridge" }, territories.Where(t => t.attackIcon.activeSelf).Select(t => t.name));

            // Red Fort, the Red Alliance's home, is not available: its info leaves no way in.
            DialogTerritoryInfo info = InterfaceController.TerritoryInfo;
            Tap(territories[3].Clickable);
            EngineLoop.Run(1f);
            Assert.Equal("Red Fort", info.nameText.text);
            Assert.False(info.loadingText.IsVisible());
            Assert.False(info.visitButton.interactable);
            Tap(info.closeButton);

            // Red Ridge is, and its map is the battle's: the first unit on it starts the battle.
            Tap(territories[2].Clickable);
            EngineLoop.Run(1f);
            Assert.True(info.visitButton.interactable);
            Assert.Equal("1", info.playerCountText.text);
            Tap(info.visitButton);
            Assert.True(EngineLoop.RunUntil(() => MapManager.IsTerritoryMap && !GameManager.UI.IsLoadingScreen(), 10f));
            EngineLoop.Run(1f);
            Assert.Equal(new[] { "TurretObject 40,40" }, MapObjects());
            Assert.DoesNotContain(Touchscreen.Screen(), shown => shown.Contains("nextMapButton"));
            TapTile(1, 23);
            EngineLoop.Run(3f);
            Assert.InRange(GameManager.TerritoryControl.GetTimeLeft(), 50, 60);

            // The trooper sent to the control point holds it until the battle's end, and the
            // summary shows the server's result: Red Ridge is the Blue Alliance's, and its rewards
            // (territories.json) are the player's.
            TapTile(1, 23);
            EngineLoop.Run(0.5f);
            TapTile(23, 23);
            Assert.True(EngineLoop.RunUntil(() => GameManager.TerritoryControl.IsSomeoneControlling, 20f));
            Assert.True(EngineLoop.RunUntil(() => InterfaceController.TerritorySummary.IsOpen(), 90f));
            DialogTerritorySummary summary = InterfaceController.TerritorySummary;
            Assert.True(summary.header.IsActive);
            Assert.Equal(5, summary.GetComponentsInChildren<ResourceDisplay>().Length);
            TerritoryPlayerInfo player = summary.GetComponentInChildren<TerritoryPlayerInfo>();
            Assert.Equal("Commander", player.playerNameText.text);
            Assert.Equal(new[] { "300", "5" }, player.rewardGrid.GetComponentsInChildren<ResourceDisplay>().Select(reward => reward.descriptionText.text));
            Assert.Equal(new[] { 5300, 105 }, new[] { ResourceManager.GetResource("coins"), ResourceManager.GetResource("cash") });

            // Home again, the territory map shows Red Ridge in the Blue Alliance's colours.
            Tap(summary.closeButton);
            Assert.True(EngineLoop.RunUntil(() => MapManager.GetMapPlayerId() == "1" && !GameManager.UI.IsLoadingScreen(), 10f));
            Tap(InterfaceController.HUD.territoryControlButton);
            EngineLoop.Run(1f);
            Assert.Equal(InterfaceController.GetAllainceData(1).colour, territories[2].flag.color);
            Assert.Equal(new[] { "Blue Alliance 3 90", "Red Alliance 1 50" }, map.GetComponentsInChildren<TerritoryAllianceDetails>().Select(a => a.nameText.text + " " + a.countText.text + " " + a.scoreText.text));
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void AfterTheHeadquartersUpgradeTheListedRivalIsAttackedWithTheBoostAndTheNextMapIsItsBaseAfresh()
        {
            Boot();
            // The headquarters' upgrade, finished at once, makes it level 2, whose battle costs
            // 40 coins (setup's enterBattleCost).
            TapTile(21, 21);
            UIManager.InvokeButtonClick("BottomBarUpgrade");
            UIManager.InvokeButtonClick("UpgradeButton");
            TapTile(21, 21);
            UIManager.InvokeButtonClick("BottomBarFinishNow");
            Tap(InterfaceController.PurchaseConfirm.buyButton);
            EngineLoop.Run(0.5f);
            Assert.Equal(2, GameManager.GetUpgradeDependencyLevel());
            Tap(InterfaceController.HUD.battleButton);
            EngineLoop.Run(0.5f);
            Assert.Equal("40", InterfaceController.Battle.battleMatchCost.text);

            // The real-time targets list the rival, whose attack takes the army to their base.
            BattleListItem rival = InterfaceController.Battle.GetComponentInChildren<BattleListItem>();
            Assert.Equal("RIVAL", rival.nameText.text);
            Tap(rival.attackButton);
            Assert.True(EngineLoop.RunUntil(() => MapManager.GetMapPlayerId() == "2" && !GameManager.UI.IsLoadingScreen(), 10f));
            EngineLoop.Run(4f);
            DeployArmy();

            // The boost costs the level's resupply (10 cash) and lasts its duration (setup's
            // unitResupplyData and boostAll fields); the air strike leaves the turret at 700.
            Assert.Equal("10", InterfaceController.HUD.boostUnitsResourceText.text);
            Tap(InterfaceController.HUD.boostUnitsButton);
            EngineLoop.Run(10f);
            Assert.True(GameManager.IsBoostAllActive());
            Assert.Equal(30, ResourceManager.GetResource("cash"));
            Tap(InterfaceController.HUD.abilityDisplay.GetComponentInChildren<AbilityDisplayButton>().useButton);
            TapTile(17, 21);
            EngineLoop.Run(2f);
            GridObject turret = MapManager.FindGridObject("contributor", "22");
            Assert.Equal(700, turret.GetHealth());
            // The avatar killed and deployed again, the used strike stays used on this map: its
            // button shows its cost, not the cooldown's skip price, and isn't offered again.
            AbilityDisplay abilities = InterfaceController.HUD.abilityDisplay;
            abilities.SetActive(false);
            abilities.SetActive(true);
            EngineLoop.Step();
            AbilityDisplayButton strike = abilities.GetComponentInChildren<AbilityDisplayButton>();
            Assert.False(strike.useButton.interactable);
            Assert.Equal("5", strike.costText.text);

            // The next map, for the level's 40 coins, is the rival's base again as its data holds
            // it: the tank's first hit leaves its turret at 800 less the tank's 60.
            Assert.Equal("40", InterfaceController.HUD.nextMapResourceText.text);
            Tap(InterfaceController.HUD.nextMapButton);
            Assert.True(EngineLoop.RunUntil(() => MapManager.FindGridObject("contributor", "22") != turret && !GameManager.UI.IsLoadingScreen(), 10f));
            EngineLoop.Run(4f);
            Assert.Equal(3960, ResourceManager.GetResource("coins"));
            turret = MapManager.FindGridObject("contributor", "22");
            Assert.Equal(800, turret.GetHealth());
            DeployArmy();
            TapTile(1, 21);
            EngineLoop.Run(0.5f);
            TapTile(17, 21);
            Assert.True(EngineLoop.RunUntil(() => turret.GetHealth() < 800, 30f));
            Assert.Equal(740, turret.GetHealth());
            Assert.Empty(Exceptions);
        }

        /// <summary>Drops the army on the border, troops first, and lets it parachute in.</summary>
        private static void DeployArmy()
        {
            for (int row = 20; row <= 22; row++)
            {
                TapTile(1, row);
                EngineLoop.Run(0.5f);
            }
            EngineLoop.Run(3f);
        }

        [Fact]
        public void TerritoryBestMatchFindsTheTerritoryToAttackAndTheAlliancesOneUnderAttackToDefend()
        {
            // Green Valley, the player's alliance's, is under attack: it is to be defended, and
            // its info lets the player in.
            Boot();
            Tap(InterfaceController.HUD.territoryControlButton);
            DialogTerritoryControl map = InterfaceController.TerritoryControl;
            Territory[] territories = map.GetComponentsInChildren<Territory>();
            Assert.Equal(new[] { "Green Valley" }, territories.Where(t => t.defendIcon.activeSelf).Select(t => t.name));
            Tap(territories[1].Clickable);
            EngineLoop.Run(1f);
            Assert.True(InterfaceController.TerritoryInfo.visitButton.interactable);
            Tap(InterfaceController.TerritoryInfo.closeButton);

            // The best match to attack is Red Ridge, next to the alliance's; to defend, Green Valley.
            Tap(map.attackButton);
            Assert.True(EngineLoop.RunUntil(() => MapManager.IsTerritoryMap && !GameManager.UI.IsLoadingScreen(), 10f));
            Assert.Equal("Red Ridge", MapManager.ThisMap.name);
            // Home, confirmed, leaves it for the player's base.
            Tap(InterfaceController.TerritoryHUD.leaveBattleButton);
            Tap(InterfaceController.ConfirmAction.confirmButton);
            Assert.True(EngineLoop.RunUntil(() => MapManager.IsLocalPlayersMap() && !MapManager.IsTerritoryMap && !GameManager.UI.IsLoadingScreen() && !GameManager.IsTransitioning(), 10f));
            Assert.False(InterfaceController.TerritoryHUD.gameObject.activeSelf);
            Assert.True(InterfaceController.HUD.gameObject.activeSelf);
            Tap(InterfaceController.HUD.territoryControlButton);
            EngineLoop.Run(1f);
            Tap(InterfaceController.TerritoryControl.defendButton);
            Assert.True(EngineLoop.RunUntil(() => MapManager.IsTerritoryMap && !GameManager.UI.IsLoadingScreen(), 10f));
            Assert.Equal("Green Valley", MapManager.ThisMap.name);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void AChangeOfAllianceIsKeptAndItsTerritoriesAreAttackedOnTheirMaps()
        {
            // The alliances tab swaps its rows when the Red Alliance is bought.
            Boot();
            Tap(InterfaceController.HUD.avatarButton);
            DialogAvatarSettings identity = InterfaceController.AvatarSettings;
            Tap(identity.categories.Single(category => category.name == "alliances").button);
            Tap(identity.itemGrid.GetComponentsInChildren<StoreBuyableItem>().Single(item => item.titleText.text == "Red Alliance").buyButton);
            EngineLoop.Run(0.5f);
            Assert.Equal(new[] { "Red Alliance" }, identity.itemGrid.GetComponentsInChildren<StoreBuyableItem>().Where(item => !item.buyButton.gameObject.activeSelf).Select(item => item.titleText.text));
            Tap(identity.closeButton);

            // Started again, the player is still of the Red Alliance, which can attack Green
            // Valley, on its map.
            Restart();
            Assert.Equal(2, PlayerManager.GetLocalAllianceId());
            Tap(InterfaceController.HUD.territoryControlButton);
            Territory[] territories = InterfaceController.TerritoryControl.GetComponentsInChildren<Territory>();
            Assert.Equal(new[] { "Green Valley" }, territories.Where(t => t.attackIcon.activeSelf).Select(t => t.name));
            Tap(territories[1].Clickable);
            EngineLoop.Run(1f);
            Tap(InterfaceController.TerritoryInfo.visitButton);
            Assert.True(EngineLoop.RunUntil(() => MapManager.IsTerritoryMap && !GameManager.UI.IsLoadingScreen(), 10f));
            Assert.Equal("Green Valley", MapManager.ThisMap.name);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void TheAttackLogListsTheRivalsAttackAndItsRevengeLeadsToTheRivalsBase()
        {
            // The rival's attack on the base (refresh.json) shows the HUD's attack log button.
            Boot();
            MainHUD hud = InterfaceController.HUD;
            Assert.True(hud.attackLogButton.gameObject.activeInHierarchy);
            Assert.True(hud.attackLogNotification.activeSelf);
            Assert.Equal("1", hud.attackLogNotificationText.text);
            Tap(hud.attackLogButton);
            DialogAttackLog log = InterfaceController.AttackLog;
            Assert.True(log.IsOpen());
            AttackLogItem attack = log.GetComponentsInChildren<AttackLogItem>().Single();
            Assert.Equal(new[] { "Rival", "40" }, new[] { attack.playerName.text, attack.infamyText.text });
            Assert.True(attack.hqMedal.IsActive);

            // Its revenge button closes the log and leads to the rival's base.
            Tap(attack.revengeButton);
            Assert.False(log.IsOpen());
            Assert.True(EngineLoop.RunUntil(() => MapManager.GetMapPlayerId() == "2" && !GameManager.UI.IsLoadingScreen(), 10f));
            Assert.Empty(Exceptions);
        }
    }
}
