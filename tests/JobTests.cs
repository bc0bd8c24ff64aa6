/*
 * Drives the booted game the way a player would, by tapping buttons, typing console lines and
 * advancing the engine loop, then checks the texts, server answers and stored state that result.
 * Each test starts with Boot, or Boot(false) for a development build, which loads the base from
 * fixture data such as refresh.json and base.json; Restart brings the game up again so that saved
 * state can be read back. Most taps are followed by EngineLoop.Run, so that server replies and
 * timed effects have landed before the asserts. The private helpers at the end listen on
 * EventManager, open the clan dialogs through the headquarters and type console lines one frame
 * apart. Every test ends by asserting that no exception was recorded.
 */
using System.Collections.Generic;
using System.Linq;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The player's purchases, clans, leaderboards, news, missions, settings, avatar, video ad offer
    /// and development console on the loaded base, as the start reaches it.
    /// </summary>
    public class JobTests : GameTest
    {
        /// <summary>
        /// The cash text is captured first as the baseline that both purchases must leave
        /// unchanged. Verifications is subscribed before any tap, so it records every verification
        /// answer the server sends.
        /// </summary>
        [Fact]
        public void AStorePurchaseIsCancelledAndATestPurchaseRefusedSoNothingIsGranted()
        {
            Boot();
            MainHUD hud = InterfaceController.HUD;
            string cash = hud.cashText.text;
            List<bool> verified = Verifications();
            Tap(hud.cashButton);
            DialogPurchase purchase = InterfaceController.Purchase;
            StoreCashItem item = Assert.Single(purchase.GetComponentsInChildren<StoreCashItem>());
            Assert.Equal("100 " + L.S("cashText"), item.titleText.text);
            Assert.Equal("99", item.buttonText.text);
            // Reads and discards the console lines logged so far, so the next read holds only what
            // the purchase writes.
            Scene.NewConsoleLines();
            Tap(item.buyButton);
            // Half a second of engine time gives the store callback and the server's reply time to
            // arrive.
            EngineLoop.Run(0.5f);

            // The store cancels it, the server refuses the failed transaction.
            Assert.Contains("Purchase Failed Event: User cancelled the purchase", Scene.NewConsoleLines());
            // Exactly one answer arrived and it is false, so the cancelled purchase was still sent
            // for verification.
            Assert.Equal(new[] { false }, verified);
            Assert.Equal(cash, purchase.resourceText.text);
            Assert.Equal(cash, hud.cashText.text);

            // A development build's test purchase claims success; the server's check refuses it,
            // as it refuses the bundle offer's.
            Restart(false);
            hud = InterfaceController.HUD;
            verified = Verifications();
            Tap(hud.cashButton);
            Tap(InterfaceController.Purchase.GetComponentInChildren<StoreCashItem>().buyButton);
            // Single fails the test unless there is exactly one bundle banner, and the banner must
            // be active before it can be tapped.
            BundleDisplay banner = Assert.Single(hud.bundleDisplays);
            Assert.True(banner.gameObject.activeSelf);
            Tap(banner.button);
            DialogBundleOffer offer = InterfaceController.BundleOffer;
            Assert.Equal("199", offer.costText.text);
            Assert.Equal("200 " + ResourceManager.ResourceToName("cash"), offer.mainItem.displayText.text);
            Tap(offer.button);
            EngineLoop.Run(0.5f);

            Assert.False(offer.IsOpen());
            // Two answers, both false: one for the cash item and one for the bundle offer. The
            // cash text is still the baseline from the first boot.
            Assert.Equal(new[] { false, false }, verified);
            Assert.Equal(cash, hud.cashText.text);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void ClansAreLedJoinedLeftCreatedEditedAndDisbandedThroughTheClanDialogs()
        {
            Boot();
            // The player leads their clan (refresh.json): kick and leader show on the other
            // members' rows only; the kicked member goes, the one made leader leads, and the
            // player, a member now, leaves.
            OpenClans();
            DialogClanInfo info = InterfaceController.ClanInfo;
            Assert.Equal("Blue Hawks", info.titleText.text);
            ClanMemberItem[] rows = info.itemGrid.GetComponentsInChildren<ClanMemberItem>();
            Assert.Equal(new[] { "Commander", "Fox", "Bear" }, Members(info));
            // Each row's kick and leader buttons are checked together. The first row, the
            // player's, does not show both; Fox's and Bear's rows show both.
            Assert.Equal(new[] { false, true, true }, rows.Select(row => row.kickButton.gameObject.activeSelf && row.leaderButton.gameObject.activeSelf));
            Tap(rows[1].kickButton);
            EngineLoop.Run(0.5f);
            // Three members minus the kicked Fox leaves 2 of the 20 places.
            Assert.Equal("2/20", info.membersText.text);
            // The rows are read again after the kick; index 1 is now Bear, who is made leader and
            // is listed first afterwards.
            Tap(info.itemGrid.GetComponentsInChildren<ClanMemberItem>()[1].leaderButton);
            EngineLoop.Run(0.5f);
            Assert.Equal(new[] { "Bear", "Commander" }, Members(info));
            // Edit is a leader's button, so it is hidden once the player is only a member.
            Assert.False(info.editButton.gameObject.activeSelf);
            Tap(info.leaveButton);
            // Leaving goes through the confirm dialog; without the confirm tap the player would
            // still be in the clan.
            Tap(InterfaceController.ConfirmAction.confirmButton);
            EngineLoop.Run(0.5f);
            Assert.False(GameManager.Clans.HasClan());

            Tap(info.closeButton);
            OpenClans();
            DialogJoinClan clans = InterfaceController.JoinClan;
            ClanJoinItem[] list = clans.GetComponentsInChildren<ClanJoinItem>();
            // Blue Hawks is down to 1/20, because Fox was kicked and the player left, leaving only
            // Bear. Iron Wolves is listed first.
            Assert.Equal(new[] { "Iron Wolves 1/20", "Blue Hawks 1/20" }, list.Select(item => item.nameText.text + " " + item.membersText.text));
            // The join list shows by default, and the creation form stays hidden until its tab is
            // chosen.
            Assert.False(clans.creationUI.IsVisible());

            // The list's clan opens with its info; joining adds the player to its members.
            Tap(list[0].interactiveArea);
            Assert.Equal("Iron Wolves", info.titleText.text);
            Assert.False(info.creationUI.IsVisible());
            Tap(info.joinButton);
            EngineLoop.Run(0.5f);
            Assert.Equal("2/20", info.membersText.text);
            // Joining takes Iron Wolves from 1/20 to 2/20, with the player listed after Wolf, its
            // existing member.
            Assert.Equal(new[] { "Wolf", "Commander" }, Members(info));
            Assert.False(info.joinButton.gameObject.activeSelf);
            Tap(info.leaveButton);
            Tap(InterfaceController.ConfirmAction.confirmButton);
            EngineLoop.Run(0.5f);
            Assert.False(GameManager.Clans.HasClan());
            // Once the player is out, the join button shows again for the same clan.
            Assert.True(info.joinButton.gameObject.activeSelf);

            // A name shorter than the setup's minimum creates nothing; a valid one costs the
            // creation fee and makes the player its leader, who edits it.
            Tap(info.closeButton);
            OpenClans();
            Tap(clans.createTab.offState);
            ClanEditUI form = clans.creationUI;
            Assert.False(clans.joinListGrid.IsVisible());
            // A two-letter name, used to test the rejection.
            form.nameInputText.text = "Ox";
            Tap(form.createButton);
            EngineLoop.Run(0.5f);
            Assert.True(clans.IsOpen());
            Assert.False(GameManager.Clans.HasClan());
            // The refused name costs nothing and coins stay at 5000. The valid name then costs
            // 1000, leaving 4000.
            Assert.Equal("5000", InterfaceController.HUD.coinDisplay.text.text);
            form.nameInputText.text = "Red Foxes";
            Tap(form.createButton);
            EngineLoop.Run(0.5f);
            // A successful creation closes the join dialog, while the refused one left it open.
            Assert.False(clans.IsOpen());
            Assert.Equal("4000", InterfaceController.HUD.coinDisplay.text.text);

            OpenClans();
            Assert.Equal("Red Foxes", info.titleText.text);
            // The new clan's only member is the player, who is its leader, so its edit button can
            // be tapped.
            Assert.Equal(new[] { "Commander" }, Members(info));
            Tap(info.editButton);
            info.creationUI.descriptionInputText.text = "Foxes only.";
            Tap(info.creationUI.createButton);
            EngineLoop.Run(0.5f);
            Assert.Equal("Foxes only.", info.descriptionText.text);
            // The alliance name is still the player's alliance; editing the description leaves it
            // untouched.
            Assert.Equal("Blue Alliance", info.allianceNameText.text);

            // Alone in it, the leader disbands it, and it leaves the clans' leaderboard.
            Tap(info.disbandButton);
            Tap(InterfaceController.ConfirmAction.confirmButton);
            EngineLoop.Run(0.5f);
            Assert.False(GameManager.Clans.HasClan());
            Tap(InterfaceController.HUD.leaderboardButton);
            Tap(InterfaceController.Leaderboard.clanTab.offState);
            EngineLoop.Run(0.5f);
            // After the clan tab's round trip, Red Foxes is gone and the other two clans keep the
            // order they had before.
            Assert.Equal(new[] { "Iron Wolves", "Blue Hawks" }, InterfaceController.Leaderboard.itemGrid.GetComponentsInChildren<ClanLeaderboardItem>().Select(clan => clan.nameText.text));
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void LeaderboardAndNewsShowTheServersDataAndTheClanTabItsClans()
        {
            Boot();
            // The news dialog opens by itself at boot, on its first story.
            Assert.True(InterfaceController.News.IsOpen());
            Assert.Equal("Welcome, Commander", InterfaceController.News.titleText.text);
            Assert.Equal("Build, train and defend.", InterfaceController.News.contentText.text);
            Tap(InterfaceController.News.closeButton);

            Tap(InterfaceController.HUD.leaderboardButton);
            EngineLoop.Run(0.5f);
            DialogLeaderboard leaderboard = InterfaceController.Leaderboard;
            // The player's own ranking row is active and shows rank 2 under the player's name.
            Assert.True(leaderboard.userRanking.gameObject.activeSelf);
            Assert.Equal("2", leaderboard.userRanking.rankText.text);
            Assert.Equal("Commander", leaderboard.userRanking.nameText.text);

            // The player's clan (refresh.json) has its own row too, with its rank.
            Tap(leaderboard.clanTab.offState);
            EngineLoop.Run(0.5f);
            ClanLeaderboardItem[] clans = leaderboard.itemGrid.GetComponentsInChildren<ClanLeaderboardItem>();
            // Each row's name and score are joined into one string, so order and values are
            // checked in one assert.
            Assert.Equal(new[] { "Iron Wolves 1200", "Blue Hawks 300" }, clans.Select(clan => clan.nameText.text + " " + clan.scoreText.text));
            Assert.True(leaderboard.clanRanking.gameObject.activeSelf);
            // The clan ranking row shows the player's clan with its rank, 2, even though that clan
            // is also listed above.
            Assert.Equal("Blue Hawks 2", leaderboard.clanRanking.nameText.text + " " + leaderboard.clanRanking.rankText.text);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void TheNewsTurnsToItsNextStoryAndItsPageButtonsTurnBack()
        {
            Boot();
            DialogNews news = InterfaceController.News;
            // There are two page buttons, one per story, and the first is lit at the start.
            ButtonToggle[] pages = news.pageButtonContainer.GetComponentsInChildren<ButtonToggle>();
            Assert.Equal(2, pages.Length);
            Assert.True(pages[0].onState.gameObject.activeSelf);
            // RunUntil advances up to 9 seconds of engine time until the news turns to its second
            // story by itself. It returns false if that never happens, which fails the assert.
            Assert.True(EngineLoop.RunUntil(() => news.titleText.text == "Clans Are Open", 9f));
            Assert.True(pages[1].onState.gameObject.activeSelf);
            // Tapping the first page's off state jumps straight back to the first story, without
            // waiting for the rotation.
            Tap(pages[0].offState);
            Assert.Equal("Welcome, Commander", news.titleText.text);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void AHudTooltipShowsItsTextForItsLifetime()
        {
            Boot();
            MainHUD hud = InterfaceController.HUD;
            Tap(hud.shieldTooltipButton);
            // activeInHierarchy also checks the tooltip's parents, so this proves the tooltip can
            // actually be seen, not only that it is switched on.
            Assert.True(hud.shieldTooltip.gameObject.activeInHierarchy);
            Assert.Equal("While your shield lasts, nobody can attack your base.", Text(hud.shieldTooltip, "text"));
            // It still shows at 2.5 seconds and is gone one second later, so its lifetime lies
            // between 2.5 and 3.5 seconds.
            EngineLoop.Run(2.5f);
            Assert.True(hud.shieldTooltip.gameObject.activeSelf);
            EngineLoop.Run(1f);
            Assert.False(hud.shieldTooltip.gameObject.activeSelf);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void ACompletedMissionsRewardIsCollectedOnceAndTheOthersProgressShows()
        {
            Boot();
            Tap(InterfaceController.HUD.missionButton);
            MissionDialogItem[] rows = InterfaceController.Missions.GetComponentsInChildren<MissionDialogItem>();
            Assert.Equal(new[] { "Savings", "Storage" }, rows.Select(row => row.titleText.text));
            // Savings is complete at 1000 of 1000 and offers collect; Storage, at 1 of 2, does
            // not.
            Assert.Equal(new[] { "1000/1000", "1/2" }, rows.Select(row => row.progressText.text));
            Assert.True(rows[0].collectButton.gameObject.activeSelf);
            Assert.False(rows[1].collectButton.gameObject.activeSelf);

            // A double tap on collect grants the reward once.
            UIManager.InvokeOnClick(rows[0].collectButton);
            Tap(rows[0].collectButton);
            EngineLoop.Run(1f);
            // The starting 100 cash plus one reward of 10 gives 110; a second grant would show
            // 120. Savings is gone, so Storage is now the first row.
            Assert.Equal("110", InterfaceController.HUD.cashText.text);
            Assert.Equal("1/2", InterfaceController.Missions.GetComponentInChildren<MissionDialogItem>().progressText.text);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void SettingsChangedInTheSettingsDialogComeBackAtTheNextStart()
        {
            Boot();
            // The defaults are read before any change: music at 0.6 and select-by-tile off.
            Assert.Equal(0.6f, SettingsManager.GetFloat(SettingsManager.SOUND_MUSIC));
            Assert.False(SettingsManager.GetBool(SettingsManager.SELECT_BY_TILE));
            Tap(InterfaceController.HUD.settingsButton);
            DialogSettings settings = InterfaceController.Settings;
            Assert.True(settings.IsOpen());
            // Tapping each toggle's visible state flips it: music goes to 0, select-by-tile to
            // true, and the low button sets the sensitivity to 0.1.
            Tap(settings.musicToggle.onState);
            Tap(settings.selectTileToggle.offState);
            Tap(settings.lowToggle.offState);

            Restart();
            Assert.Equal(0f, SettingsManager.GetFloat(SettingsManager.SOUND_MUSIC));
            Assert.True(SettingsManager.GetBool(SettingsManager.SELECT_BY_TILE));
            Assert.Equal(0.1f, SettingsManager.GetFloat(SettingsManager.SENSITIVITY));
            // Sound effects were not touched and stay at 1, so only the changed settings moved.
            Assert.Equal(1f, SettingsManager.GetFloat(SettingsManager.SOUND_EFFECTS));
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void TheAvatarGetsANewHeadAndANameButNotAnEmptyOne()
        {
            Boot();
            Tap(InterfaceController.HUD.avatarButton);
            DialogAvatarSettings identity = InterfaceController.AvatarSettings;
            StoreCategoryItem heads = identity.categories[0];
            Tap(heads.button);
            // Single fails the test if there is no item titled Veteran or more than one.
            StoreBuyableItem veteran = identity.itemGrid.GetComponentsInChildren<StoreBuyableItem>().Single(item => item.titleText.text == "Veteran");
            Assert.Equal("Veteran", veteran.itemImage.sprite.name);
            Tap(veteran.buyButton);
            EngineLoop.Run(0.5f);
            // Buying Veteran makes it the current head, with avatar id 2, and its buy button
            // hides.
            Assert.Equal(2, MapManager.GetAvatar().GetCurrentAvatarId());
            Assert.False(veteran.buyButton.gameObject.activeSelf);
            // The alliances tab shows the base's alliance as the current one, with nothing to buy.
            Tap(identity.categories.Single(category => category.name == "alliances").button);
            // Only items without a buy button are current, and in the alliances tab that is Blue
            // Alliance alone.
            Assert.Equal(new[] { "Blue Alliance" }, identity.itemGrid.GetComponentsInChildren<StoreBuyableItem>().Where(item => !item.buyButton.gameObject.activeSelf).Select(item => item.titleText.text));
            Tap(identity.closeButton);

            GameManager.UI.OpenNameAvatarDialog();
            DialogNameAvatar naming = InterfaceController.NameAvatar;
            // An empty name is refused: the dialog stays open and the HUD keeps the old name.
            naming.inputText.text = string.Empty;
            Tap(naming.submitButton);
            Assert.True(naming.IsOpen());
            Assert.Equal("Commander", InterfaceController.HUD.nameText.text);
            naming.inputText.text = "Rex";
            Tap(naming.submitButton);
            EngineLoop.Run(0.5f);
            Assert.False(naming.IsOpen());
            Assert.Equal("Rex", InterfaceController.HUD.nameText.text);
            // An accepted name reaches both the HUD and the avatar's PlayerAvatar.
            Assert.Equal("Rex", MapManager.GetAvatar().PlayerAvatar.name);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void TheAvatarBuysACarbineWithTheHardwareItLacksBoughtForCash()
        {
            Boot();
            MainHUD hud = InterfaceController.HUD;
            DialogAvatarSettings identity = InterfaceController.AvatarSettings;
            Tap(hud.avatarButton);
            Tap(identity.categories.Single(category => category.objectType == StoreCategoryType.AVATAR_WEAPONS).button);
            // The rifle is the one equipped, the carbine is for sale.
            StoreBuyableItem[] weapons = identity.itemGrid.GetComponentsInChildren<StoreBuyableItem>();
            Assert.Equal(new[] { "Rifle", "Carbine" }, weapons.Select(item => item.titleText.text));
            // The equipped rifle shows no buy button.
            Assert.False(weapons[0].buyButton.gameObject.activeSelf);
            StoreBuyableItem carbine = weapons[1];
            Assert.Equal("200", carbine.resourceText.text);
            // Previewed, its range shows against the rifle's.
            Tap(carbine.itemContainer);
            // The bar shows the previewed total of 7 as 6 plus 1, against the rifle.
            Assert.Equal("7 (6 + 1)", identity.rangeBar.text.text);

            // The 200 hardware that it costs are lacking: they are bought for 10 cash, then the carbine.
            Tap(carbine.buyButton);
            // The shortfall dialog is found in the scene by its type, and its finish-now price of
            // 10 cash is read through the child path.
            DialogMoreResource more = Object.FindObjectOfType<DialogMoreResource>();
            Assert.Equal("10", Text(more, "bg/finishNowButton/finishPriceTxt"));
            Tap(more.transform.Find("bg/finishNowButton").GetComponent<Button>());
            EngineLoop.Run(0.5f);
            // 100 cash minus 10 gives 90. The hardware bought covers the carbine's 200 exactly, so
            // hardware reads 0 after the purchase.
            Assert.Equal("90", hud.cashText.text);
            Tap(carbine.buyButton);
            EngineLoop.Run(0.5f);
            Assert.Equal("0", hud.hardwareDisplay.text.text);
            Assert.Equal("Carbine", MapManager.GetAvatar().GetWeaponItem().name);
            Assert.False(carbine.buyButton.gameObject.activeSelf);
            // The rifle, owned, is equipped again for nothing.
            Tap(weapons[0].buyButton);
            EngineLoop.Run(0.5f);
            Assert.Equal("Rifle", MapManager.GetAvatar().GetWeaponItem().name);
            Assert.True(carbine.buyButton.gameObject.activeSelf);
            Assert.Equal("90", hud.cashText.text);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void WithNoVideoTheAdOfferStaysHiddenAndWatchingGivesNothing()
        {
            Boot();
            MainHUD hud = InterfaceController.HUD;
            Assert.False(hud.adDisplayButton.gameObject.activeSelf);
            // The HUD ad button is hidden, matching the console's report that no video is
            // available.
            Assert.Contains("Video Ads :: Video available? False", Scene.NewConsoleLines());

            GameManager.UI.ShowPreVideoAdDialog(true);
            DialogPreVideoAd offer = InterfaceController.PreVideoAd;
            // The offer lists rewards of 5, 10 and 20, while the watch button, with no video,
            // grants none of them.
            Assert.Equal(new[] { "5", "10", "20" }, offer.rewardTexts.Select(text => text.text));
            string cash = hud.cashText.text;
            Tap(offer.watchVideoButton);
            EngineLoop.Run(0.5f);
            Assert.True(offer.IsOpen());
            Assert.Equal(cash, hud.cashText.text);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void ConsoleLinesTypedInADevelopmentBuildRunOnTheGameAndAnswerInTheWindow()
        {
            // Boot(false) starts the development build, where console commands run.
            Boot(false);
            Scene.NewConsoleLines();
            // Type sends one command per frame and returns every line the window added, so lines
            // holds the answers to all fourteen commands in order.
            List<string> lines = Type("help", "id", "getres", "setres -r 800x600", "timescale -t 3", "prefset -k level -v 5 -t int",
                "prefget -k level -t int", "map -n home -p 3 -m 4", "filter -i 0", "filter -i 9", "ability -a 9", "test", "debugpos", "bogus");
            Assert.Equal("> help", lines[0]);
            // help writes one line starting with the colour tag for each registered command, so
            // their count equals CmdManager.commands.Count.
            Assert.Equal(CmdManager.commands.Count, lines.Count(line => line.StartsWith("<color=#888888>")));
            Assert.Contains("UserId: 1001, PlayerId: 1, Current map: 1", lines);
            Assert.Contains("Current resolution: 1280x720", lines);
            Assert.Contains("New resolution: 800x600", lines);
            // timescale -t 3 shows up as a time sync interval of 3.
            Assert.Equal(3, SettingsManager.Server.timeSyncInterval);
            // The level line appears twice: once as the answer to prefset and once as the answer
            // to prefget.
            Assert.Equal(2, lines.Count(line => line == "PlayerPrefs.level = 5"));
            // map -n home -p 3 -m 4 stores player 3 and map 4 under keys ending in home.
            Assert.Equal("3", PlayerPrefs.GetString("PlayerIdhome"));
            Assert.Equal("4", PlayerPrefs.GetString("MapIdhome"));
            // filter -i 0 switches off the camera's first filter; filter -i 9 is out of range and
            // only answers with the allowed range.
            Assert.False(GameManager.Camera.cameraFilters[0].enabled);
            Assert.Contains("--id needs to be set to a value between 0 and 1!", lines);
            Assert.Contains("No effect prefab found for Ability 9", lines);
            Assert.Contains("PlayerPrefs.AdvisorPostWalkthrough = 0", lines);
            // The unknown command is typed last, so its answer is the final line.
            Assert.Equal("No command 'bogus' was found!", lines[lines.Count - 1]);
            // After debugpos, the next tap on the map names what stands there.
            TapTile(22, 22);
            lines = Scene.NewConsoleLines();
            Assert.Contains(" > Headquarters: walkable? False", lines);
            // debugpos reports one tap and then switches itself off.
            Assert.Equal("debugpos switched off", lines[lines.Count - 1]);

            // Lines that act on the map, then on the connection and the application.
            Type("territorylist", "ab -a 1", "ability -a 1 -p 3,4", "encounter", "disable", "kickfrommap", "killavatar");
            // The killed avatar is carried to its respawn module (base.json) to heal there, and
            // respawn brings it back.
            AvatarObject avatar = MapManager.GetAvatar();
            // RunUntil waits up to 10 seconds for the avatar to reach 30,16.
            Assert.True(EngineLoop.RunUntil(() => avatar.GetPos() == new Vector2(30, 16), 10f));
            Assert.True(avatar.IsDead());
            Type("respawn");
            Assert.False(avatar.IsDead());
            // map -m 1.1 rejoins the map, and the two seconds after it let the rejoin finish
            // before the avatar is checked.
            Assert.Contains("Joining the map with the credentials specified now...", Type("map -m 1.1"));
            EngineLoop.Run(2f);
            Assert.False(MapManager.GetAvatar().IsDead());
            Type("close");
            Assert.False(InterfaceController.Console.IsOpen());
            bool quit = false;
            // The test hooks Application.quitting so it can see that exit asked the application to
            // quit.
            Application.quitting += () => quit = true;
            Type("exit");
            EngineLoop.Run(1f);
            Assert.True(quit);
            // kill and disconnect drop the connection, and its log line comes back in the
            // console's colour markup.
            Assert.Contains("<color=cyan>Server log :: DISCONNECT :: Sfs2x :: Connection lost :: unknown</color>", Type("kill", "disconnect"));
            DialogGeneric disconnected = Object.FindObjectOfType<DialogGeneric>();
            Assert.Equal(L.S("disconnected"), Text(disconnected, "bg/displayTxt"));
            Assert.Equal(L.S("youDisconnected"), Text(disconnected, "bg/contentTxt"));
            // It is drawn in front of the other dialogs.
            Assert.Equal(disconnected.transform.parent.childCount - 1, disconnected.transform.GetSiblingIndex());
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void VisitOnTheLeaderboardsRivalTakesThePlayerToTheRivalsBase()
        {
            Boot();
            Tap(InterfaceController.HUD.leaderboardButton);
            EngineLoop.Run(0.5f);
            PlayerLeaderboardItem[] rows = InterfaceController.Leaderboard.itemGrid.GetComponentsInChildren<PlayerLeaderboardItem>();
            Assert.Equal(new[] { "Rival", "Commander" }, rows.Select(row => row.nameText.text));
            // Only the rival's row has an active interactive area; the player's own row offers no
            // visit.
            Assert.Equal(new[] { true, false }, rows.Select(row => row.interactiveArea.gameObject.activeSelf));

            Tap(rows[0].interactiveArea);
            // Waits until the loaded map belongs to player 2 and the loading screen is gone.
            Assert.True(EngineLoop.RunUntil(() => MapManager.GetMapPlayerId() == "2" && !GameManager.UI.IsLoadingScreen(), 10f));
            EngineLoop.Run(1f);
            Assert.False(InterfaceController.Leaderboard.IsOpen());
            // The rival's base holds a factory, a silo and a turret at those tiles.
            Assert.Equal(new[] { "FactoryObject 21,21", "SiloObject 26,21", "TurretObject 17,21" }, MapObjects());
            Assert.Empty(Exceptions);
        }

        /// <summary>The answers that the server's purchase verifications get, as they come.</summary>
        private static List<bool> Verifications()
        {
            // The handler fills this list after the method returns, so callers keep it and read it
            // later. The handler stays on the static event.
            List<bool> answers = new List<bool>();
            EventManager.event_ActionResponse += (action, success, vo) =>
            {
                // Every other action's response is ignored.
                if (action == com.raldaRex.dv8.net.ServerAction.VERIFY_TRANSACTION)
                {
                    answers.Add(success);
                }
            };
            return answers;
        }

        /// <summary>The clan button of the headquarters' bar, the headquarters tapped.</summary>
        private static void OpenClans()
        {
            // Tile 22,22 is where the headquarters stands, as the debugpos line in the console
            // test reports.
            TapTile(22, 22);
            // The headquarters' clan button is clicked by its name.
            UIManager.InvokeButtonClick("BottomBarClan");
            EngineLoop.Run(0.5f);
        }

        /// <summary>Lines typed into the console, one a frame; the lines that the window adds.</summary>
        private static List<string> Type(params string[] typed)
        {
            foreach (string line in typed)
            {
                Scene.TypeIntoConsole(line);
                // One step per line lets each command run before the next one is typed.
                EngineLoop.Step();
            }
            // Half a second afterwards gives the last answers time to reach the window.
            EngineLoop.Run(0.5f);
            return Scene.NewConsoleLines();
        }

        private static string[] Members(DialogClanInfo info)
        {
            // Names come back in grid order, so tests check order as well as who is in the clan.
            return info.itemGrid.GetComponentsInChildren<ClanMemberItem>().Select(member => member.nameText.text).ToArray();
        }
    }
}
