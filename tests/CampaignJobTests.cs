using System.Linq;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.net;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The single-player campaign and the tutorial walkthrough, played from the loaded base.
    /// </summary>
    public class CampaignJobTests : GameTest
    {
        [Fact]
        public void ACampaignMapStartedFromTheBattleDialogIsWonByDestroyingItsHeadquartersAndLostWhenTimeRunsOut()
        {
            Boot();
            DialogBattle battle = InterfaceController.Battle;
            TapToken("BattleButton");
            Assert.True(battle.gameObject.activeSelf);
            Assert.Equal("The Badlands", battle.zoneTitle.text);
            Assert.Equal("Scarab Outpost", battle.missionTitle.text);
            Assert.Equal("50", battle.xpText.text);

            StartMission();
            Assert.Equal("Scarab Outpost", MapManager.ThisMap.name);
            FactoryObject outpost = Assert.Single(MapManager.GetGridObjects().OfType<FactoryObject>());
            Assert.Equal(new Vector2(4, 8), outpost.GetPos());
            Assert.False(outpost.IsLocalPlayers());

            // The tank, picked from the attack bar, lands on the landing zone in range of the
            // headquarters, and destroys it.
            TapToken("AttackBuffer2");
            TapTile(1, 8);
            EngineLoop.Run(1f);
            UnitObject tank = Assert.Single(MapManager.GetGridObjects().OfType<UnitObject>());
            Assert.Equal(new Vector2(1, 8), tank.GetPos());
            Assert.True(EngineLoop.RunUntil(() => InterfaceController.BattleVictory.gameObject.activeSelf, 50f));
            Assert.Equal(0, outpost.GetHealth());
            Assert.True(GameManager.IsCampaignMapComplete("1"));
            GoHome();
            // The server gave the won map's rewards (setup.json).
            Assert.Equal("5200", InterfaceController.HUD.coinDisplay.text.text);
            Assert.Equal("105", InterfaceController.HUD.cashText.text);
            Assert.Equal(50, ResourceManager.GetXP());

            // Landed out of range, the tank waits until the time is up; the player declines more
            // time, offered for 10 cash.
            TapToken("BattleButton");
            StartMission();
            TapToken("AttackBuffer2");
            TapTile(1, 1);
            Assert.True(EngineLoop.RunUntil(() => InterfaceController.ExtendTime.gameObject.activeSelf, 70f));
            Assert.Equal("10", InterfaceController.ExtendTime.cashText.text);
            Tap(InterfaceController.ExtendTime.closeButton);
            Assert.True(EngineLoop.RunUntil(() => InterfaceController.BattleDefeat.gameObject.activeSelf, 5f));
            Assert.Equal(300, Assert.Single(MapManager.GetGridObjects().OfType<FactoryObject>()).GetHealth());
            GoHome();
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void ANewPlayersWalkthroughKeepsToTheButtonItPointsAtAndEndsWithTheBattleOnScarabsBaseAndTheAvatarsName()
        {
            // The walkthrough account has not done the walkthrough: the server sends it with the
            // player's data, and its first stage's map (the player's) is played on the local server.
            Boot(true, true);
            Assert.Equal("1002", GameManager.UserId);
            Assert.IsType<Walkthrough>(ScenarioManager.GetActive());
            Assert.True(LocalServer.IsLoaded());
            TurretObject turret = Assert.Single(MapManager.GetGridObjects().OfType<TurretObject>());
            Assert.True(turret.IsLocalPlayers());
            Assert.Equal("Welcome to your base, Commander!", AdvisorText());

            // A tap closes each advisor and takes the walkthrough a step on.
            TapAfterTheAdvisorDelay();
            Assert.Equal(1, GameManager.PlayerData.walkthroughProgress);
            Assert.Equal("This gun turret guards your base.", AdvisorText());
            TapAfterTheAdvisorDelay();
            Assert.Equal(2, GameManager.PlayerData.walkthroughProgress);
            Assert.Equal("Open the store to build your defences.", AdvisorText());
            TapAfterTheAdvisorDelay();
            Assert.Null(AdvisorText());
            Assert.Equal("GamePointer > storeButton", UIManager.GetByUnityToken("GamePointer").name);

            // Only the store button is allowed now: the battle button does nothing.
            TapToken("BattleButton");
            Assert.False(InterfaceController.Battle.gameObject.activeSelf);
            Assert.Equal(2, GameManager.PlayerData.walkthroughProgress);

            TapToken("StoreButton");
            Assert.Equal(3, GameManager.PlayerData.walkthroughProgress);
            Assert.Null(UIManager.GetByUnityToken("GamePointer"));
            EngineLoop.Run(1.5f);
            Assert.Equal("Pick a gun turret to build.", AdvisorText());
            Assert.False(GameManager.PlayerData.walkthroughComplete);

            // Then the battle: the battle button alone, pointed at, opens the battle dialog on
            // Scarab's base alone, and its mission's start takes the walkthrough to its last stage.
            TapAfterTheAdvisorDelay();
            Assert.Equal("Scarab has a base nearby. Attack it!", AdvisorText());
            TapAfterTheAdvisorDelay();
            Assert.Equal("GamePointer > battleButton", UIManager.GetByUnityToken("GamePointer").name);
            TapToken("BattleButton");
            Assert.Equal("SCARAB'S BASE", UIManager.GetByUnityToken("WalkthroughBase").GetComponent<BattleMissionMarker>().baseNameSelected.text);
            Assert.False(UIManager.GetByUnityToken("CampaignBase_1").GetComponent<BattleMissionMarker>().mapUnlocked.gameObject.activeSelf);
            TapToken("WalkthroughBase");
            TapToken("StartMissionButton");
            Assert.Equal(5, GameManager.PlayerData.walkthroughProgress);

            // On Scarab's base the player names the avatar, then lands the tank and wins.
            Assert.True(EngineLoop.RunUntil(() => SingleplayerCampaign.IsLoaded() && InterfaceController.AttackBuffer.IsOpen() && GameManager.GetTransporterUnits().Length == 1 && !GameManager.IsTransitioning(), 10f));
            Assert.Equal("Scarab's Base", MapManager.ThisMap.name);
            DialogNameAvatar naming = InterfaceController.NameAvatar;
            Assert.True(naming.gameObject.activeSelf);
            naming.inputText.text = "VIPER";
            Tap(naming.submitButton);
            Assert.False(naming.gameObject.activeSelf);
            Assert.Equal("VIPER", GameManager.PlayerData.avatarName);
            // The bar's tank by its button: its token went with the bar's item of the walkthrough's
            // tank, which woke when the bar opened, as it was destroyed.
            Tap(Assert.Single(InterfaceController.AttackBuffer.GetComponentsInChildren<AttackBufferItem>()).mainButton);
            TapTile(1, 8);
            Assert.True(EngineLoop.RunUntil(() => InterfaceController.BattleVictory.gameObject.activeSelf, 50f));

            // Its last step, the victory: the walkthrough is done, and home its scenario and the
            // local server end.
            Assert.True(GameManager.PlayerData.walkthroughComplete);
            Assert.False(GameManager.IsInWalkthrough());
            TapToken("AttackSummaryHome");
            Assert.True(EngineLoop.RunUntil(() => MapManager.IsLocalPlayersMap() && !GameManager.UI.IsLoadingScreen() && !GameManager.IsTransitioning(), 10f));
            Assert.Equal("New Base", MapManager.ThisMap.name);
            Assert.Null(ScenarioManager.GetActive());
            Assert.False(LocalServer.IsLoaded());
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void TheSecondCampaignMapIsPickedWithNextAndPrevOnceTheFirstIsWonAndIsPlayed()
        {
            Boot();
            DialogBattle battle = InterfaceController.Battle;
            TapToken("BattleButton");
            // The second map is locked until the first is won: next keeps the first.
            Tap(battle.missionNext);
            Assert.Equal("Scarab Outpost", battle.missionTitle.text);
            StartMission();
            TapToken("AttackBuffer2");
            TapTile(1, 8);
            Assert.True(EngineLoop.RunUntil(() => InterfaceController.BattleVictory.gameObject.activeSelf, 50f));
            GoHome();

            // The battle dialog opens on the second map, the first not yet won; prev and next go
            // between them, and the second is started from the dialog.
            TapToken("BattleButton");
            Assert.Equal("Scarab Depot", battle.missionTitle.text);
            Assert.Equal("80", battle.xpText.text);
            Tap(battle.missionPrev);
            Assert.Equal("Scarab Outpost", battle.missionTitle.text);
            Tap(battle.missionNext);
            Assert.Equal("Scarab Depot", battle.missionTitle.text);
            Tap(battle.missionStart);
            StartShownMission("2");
            Assert.Equal("Scarab Depot", MapManager.ThisMap.name);
            FactoryObject depot = Assert.Single(MapManager.GetGridObjects().OfType<FactoryObject>());
            Assert.Equal(new Vector2(4, 12), depot.GetPos());
            TapToken("AttackBuffer2");
            TapTile(1, 12);
            Assert.True(EngineLoop.RunUntil(() => InterfaceController.BattleVictory.gameObject.activeSelf, 50f));
            Assert.True(GameManager.IsCampaignMapComplete("2"));
            GoHome();
            Assert.Empty(Exceptions);
        }

        /// <summary>The text of the walkthrough's advisor on the screen, null when none shows.</summary>
        private static string AdvisorText()
        {
            Advisor shown = InterfaceController.Walkthrough.GetComponentsInChildren<Advisor>().SingleOrDefault();
            return shown == null ? null : shown.displayText.text;
        }

        /// <summary>A tap on the map once an advisor may be closed (GameSettings.advisorDelay).</summary>
        private static void TapAfterTheAdvisorDelay()
        {
            EngineLoop.Run(GameSettings.Read.advisorDelay);
            TapTile(5, 5);
        }

        /// <summary>Taps the first campaign map's marker and the start of the mission, and waits for the
        /// map with the player's units ready to land.</summary>
        private static void StartMission()
        {
            TapToken("CampaignBase_1");
            StartShownMission("1");
        }

        /// <summary>Taps the start of the mission shown, that campaign map's, and waits for the map
        /// with the player's units ready to land.</summary>
        private static void StartShownMission(string fileName)
        {
            Assert.True(DialogStartMission.IsShowing());
            DialogStartMission mission = Object.FindObjectOfType<DialogStartMission>();
            Assert.Equal(L.S(fileName + "_title"), Text(mission, "bg/titleTxt"));
            Assert.Equal(L.S(fileName + "_desc"), Text(mission, "bg/contentTxt"));
            TapToken("StartMissionButton");
            Assert.True(EngineLoop.RunUntil(() => SingleplayerCampaign.IsLoaded() && InterfaceController.AttackBuffer.IsOpen() && GameManager.GetTransporterUnits().Length == 2 && !GameManager.IsTransitioning(), 10f));
        }

        /// <summary>The summary's home button: back on the player's base, the campaign over.</summary>
        private static void GoHome()
        {
            TapToken("AttackSummaryHome");
            Assert.True(EngineLoop.RunUntil(() => MapManager.IsLocalPlayersMap() && !GameManager.UI.IsLoadingScreen() && !GameManager.IsTransitioning(), 10f));
            Assert.False(SingleplayerCampaign.IsLoaded());
            Assert.False(LocalServer.IsLoaded());
            Assert.Equal("Home Base", MapManager.ThisMap.name);
        }

        private static void TapToken(string token)
        {
            Tap(UIManager.GetByUnityToken(token).GetComponent<Button>());
        }
    }
}
