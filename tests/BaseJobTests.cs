using System.Linq;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The base-building jobs on the loaded base, each driven by the player's taps on the HUD, the
    /// bottom bar of a selected object, the dialogs and the map, with the game server stand-in's
    /// replies applied; each with a mistake that its code checks for.
    /// </summary>
    public class BaseJobTests : GameTest
    {
        [Fact]
        public void ABuildingBoughtInTheStoreIsPlacedOnAFreeTileMovedAndSold()
        {
            Boot();
            MainHUD hud = InterfaceController.HUD;
            BuyMine();
            Assert.Equal("Mine", InterfaceController.Store.itemGrid.GetComponentsInChildren<StoreBuyableItem>(true).Single(i => i.data.name == "Mine").itemImage.sprite.name);

            // Dragged over the headquarters the ghost is blocked: its confirm button is disabled
            // and confirming places nothing.
            Hold(22, 22);
            Assert.False(UIManager.GetByUnityToken("MoveModeOkay").GetComponent<Button>().interactable);
            UIManager.InvokeButtonClick("MoveModeOkay");
            Assert.True(GameManager.IsPlacingObject());

            // On free ground it is bought, and the server's id replaces the temporary one; the
            // ghost's corner snaps to the nearest tile corner.
            Hold(30, 30);
            UIManager.InvokeButtonClick("MoveModeOkay");
            EngineLoop.Run(0.5f);
            Assert.Equal("1000 31,31", Mine("1000"));
            Assert.Equal("4700", hud.coinDisplay.text.text);

            // A long press picks up a copy, the finger drags it, and a tap beside it moves the mine.
            EasyTouch.FingerDown(Screen(31, 31));
            EngineLoop.Run(0.4f);
            EasyTouch.FingerMove(Screen(35, 30));
            EngineLoop.Run(0.4f);
            EasyTouch.FingerUp(Screen(35, 30));
            TapTile(40, 40);
            EngineLoop.Run(0.5f);
            Assert.Equal("1000 36,31", Mine("1000"));

            // Selected, it shows its sell price and, still being built, the finish button;
            // sold, it leaves the map and pays it.
            TapTile(36, 31);
            BottomBarBuilding bar = UIManager.GetByUnityToken("BottomBarSell").GetComponentInParent<BottomBarBuilding>();
            Assert.True(bar.gameObject.activeSelf);
            Assert.Equal("150", bar.sellCost.text);
            Assert.True(bar.finishButton.gameObject.activeSelf);
            UIManager.InvokeButtonClick("BottomBarSell");
            EngineLoop.Run(0.5f);
            Assert.Null(Mine("1000"));
            Assert.Equal("4850", hud.coinDisplay.text.text);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void ABuildIsFinishedAtOnceWhenNoSlotIsFreeAndABuildSlotIsBought()
        {
            Boot();
            MainHUD hud = InterfaceController.HUD;
            BuyMine();
            Place(30, 30);
            BuyMine();
            Place(34, 30);

            // Both build slots are busy: the third mine asks to finish a build first.
            BuyMine();
            Assert.False(GameManager.IsPlacingObject());
            DialogFinishBuild finish = Object.FindObjectOfType<DialogFinishBuild>();
            Assert.Equal(L.S("uguiFinishBuildTitle"), Text(finish, "bg/titleTxt"));
            Assert.Equal(L.S("uguiFinishNow"), Text(finish, "bg/finishBuilding/finishNowButton/finishTxt"));
            Assert.Equal(L.S("uguiGetSlot"), Text(finish, "bg/extraSlot/finishNowButton/finishTxt"));
            Assert.Equal("20", Text(finish, "bg/finishBuilding/finishNowButton/finishPriceTxt"));
            Tap(finish.transform.Find("bg/finishBuilding/finishNowButton").GetComponent<Button>());
            EngineLoop.Run(0.5f);
            Assert.False(MapManager.GetGridObjects().OfType<BuildableObject>().Single(o => o.GetServerId() == "1000").IsBuilding());
            Assert.Equal("80", hud.cashText.text);
            // The purchase goes on once the slot is free.
            Place(38, 30);
            Assert.Equal("1002 39,31", Mine("1002"));

            // The HUD's build slot button lists the slots; the next one is bought with cash.
            Tap(hud.buildButton);
            DialogBuildSlots slots = InterfaceController.BuildSlots;
            Assert.EndsWith("(0/2)", slots.titleText.text);
            Tap(NextSlot(slots).buyButton);
            EngineLoop.Run(0.5f);
            Assert.EndsWith("(1/3)", slots.titleText.text);
            Assert.Equal("30", hud.cashText.text);

            // The one after costs 500 cash: too little cash asks for more.
            BuildSlotPurchase next = NextSlot(slots);
            Assert.Equal("500", next.resourceText.text);
            Tap(next.buyButton);
            DialogMoreResource more = Object.FindObjectOfType<DialogMoreResource>();
            Assert.Equal(L.S("notEnoughResource").Replace("%s", ResourceManager.ResourceToName("cash")), Text(more, "bg/contentTxt"));
            Assert.Equal(L.S("uguiGetNow"), Text(more, "bg/finishNowButton/finishTxt"));
            Assert.Equal(3, GameManager.BuildSlots);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void ABuildingIsUpgradedAndAUnitResearchedWhenTheirTimeIsOver()
        {
            Boot();
            MainHUD hud = InterfaceController.HUD;
            TurretObject turret = MapManager.GetGridObjects().OfType<TurretObject>().Single();

            // The turret's bar opens its upgrade: 600 coins and 4 minutes for level 2.
            TapTile(17, 21);
            UIManager.InvokeButtonClick("BottomBarUpgrade");
            DialogUpgradeItem upgrade = InterfaceController.UpgradeItem;
            Assert.Equal(L.S("GunTurret") + " (" + L.S("uiLevel") + " 1)", upgrade.dialogTitle.text);
            Assert.Equal("600", upgrade.upgradeCost.text);
            UIManager.InvokeButtonClick("UpgradeButton");
            Assert.True(turret.IsUpgrading());
            Assert.Equal("4400", hud.coinDisplay.text.text);
            // Its bar offers to finish it for the level's 30 cash.
            TapTile(17, 21);
            Assert.Equal("30", UIManager.GetByUnityToken("BottomBarFinishNow").GetComponentInParent<BottomBarBuilding>().finishCost.text);
            Assert.True(EngineLoop.RunUntil(() => !turret.IsUpgrading(), 260f, 0.25f));
            Assert.Equal(2, turret.GetUpgradeLevel());
            Assert.Equal(1000, turret.GetMaxHealth());

            // The lab's level 2 needs the headquarters at level 2 first.
            TapTile(27, 26);
            UIManager.InvokeButtonClick("BottomBarUpgrade");
            Assert.Equal(L.S("uiRequiredHQ").Replace("%s", "2"), upgrade.unavailableText.text);

            // The lab's research opens on the trooper: 500 coins and 4 minutes for level 2.
            UIManager.InvokeButtonClick("BottomBarResearch");
            DialogUpgradeUnit research = InterfaceController.UpgradeUnit;
            Assert.Equal(L.S("Trooper") + " (" + L.S("uiLevel") + " 1)", research.dialogTitle.text);
            Assert.Equal("500", research.upgradeCost.text);
            UIManager.InvokeButtonClick("UpgradeUnitButton");
            Assert.Equal("1", GameManager.GetResearchData().unitId);
            Assert.Equal("3900", hud.coinDisplay.text.text);
            // The lab's bar offers to finish it for the level's 30 cash.
            TapTile(27, 26);
            Assert.Equal("30", UIManager.GetByUnityToken("BottomBarFinishResearch").GetComponentInParent<BottomBarBuilding>().finishResearchCost.text);
            Assert.True(EngineLoop.RunUntil(() => GameManager.GetResearchData() == null, 260f, 0.25f));
            Assert.Equal(2, GameManager.GetCurrentUnitLevel("1"));

            // The tank's level 2 needs the lab at level 2.
            TapTile(27, 26);
            UIManager.InvokeButtonClick("BottomBarResearch");
            EngineLoop.Step();
            Tap(research.GetComponentsInChildren<UpgradeItem>(true).Single(i => i.nameText.text == L.S("Tank")).button.offState);
            Assert.Equal(L.S("uiUnitUpgradeRequired").Replace("%s", "2").Replace("%u", L.S("Lab").ToUpper()), research.unavailableText.text);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void AResearchFinishedWithCashShowsTheNextLevelWhenTheResearchIsReopened()
        {
            Boot();
            TapTile(27, 26);
            UIManager.InvokeButtonClick("BottomBarResearch");
            DialogUpgradeUnit research = InterfaceController.UpgradeUnit;
            UIManager.InvokeButtonClick("UpgradeUnitButton");
            TapTile(27, 26);
            UIManager.InvokeButtonClick("BottomBarFinishResearch");
            Tap(InterfaceController.PurchaseConfirm.buyButton);
            EngineLoop.Run(0.5f);
            Assert.Equal("70", InterfaceController.HUD.cashText.text);

            TapTile(27, 26);
            UIManager.InvokeButtonClick("BottomBarResearch");
            Assert.Equal(L.S("Trooper") + " (" + L.S("uiLevel") + " 2)", research.dialogTitle.text);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void TheHeadquartersBarOpensTheAbilitiesThatItsLevelUnlocks()
        {
            Boot();
            TapTile(22, 22);
            BottomBarBuilding bar = UIManager.GetByUnityToken("BottomBarAbilities").GetComponentInParent<BottomBarBuilding>();
            Assert.Equal(L.S("uiBarAbilities"), bar.abilityText.text);
            UIManager.InvokeButtonClick("BottomBarAbilities");
            DialogAbilities abilities = InterfaceController.Abilities;
            Assert.True(abilities.IsOpen());
            Assert.False(bar.gameObject.activeSelf);
            AbilityItem strike = Assert.Single(abilities.itemGrid.GetComponentsInChildren<AbilityItem>());
            Assert.Equal(L.S("ability_Air Strike"), strike.title.text);
            Assert.False(strike.lockedOverlay.activeSelf);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void TheBarracksUpgradeUnlocksTheSniperWhichThePopupShowsAtTheNextStart()
        {
            Boot();
            var sniper = GameManager.GetUnitCoreData("3");
            UpgradableObject barracks = MapManager.GetGridObjects().OfType<UpgradableObject>().Single(o => o.GetServerId() == "14");
            Assert.False(InterfaceController.UnitUnlocked.IsOpen());
            Assert.False(GameManager.IsUnitUnlocked(sniper));

            // The barracks' level 2 unlocks the sniper; their upgrade is finished with cash. Their
            // bar is the barracks', with the training button.
            TapTile(33, 21);
            Assert.True(UIManager.GetByUnityToken("BottomBarTraining").activeInHierarchy);
            UIManager.InvokeButtonClick("BottomBarUpgrade");
            Assert.True(InterfaceController.UpgradeItem.unlockedItemsGrid.gameObject.activeSelf);
            UIManager.InvokeButtonClick("UpgradeButton");
            TapTile(33, 21);
            UIManager.InvokeButtonClick("BottomBarFinishNow");
            Tap(InterfaceController.PurchaseConfirm.buyButton);
            EngineLoop.Run(0.5f);
            Assert.Equal(2, barracks.GetUpgradeLevel());
            Assert.True(GameManager.IsUnitUnlocked(sniper));

            // The next start shows the sniper unlocked.
            Restart();
            DialogUnitUnlocked unlocked = InterfaceController.UnitUnlocked;
            Assert.True(unlocked.IsOpen());
            Assert.Equal(L.S("uiUnitUnlockedStrengths_3"), unlocked.strengthDescription.text);
            Assert.Equal("SniperTitle", unlocked.titleImage.sprite.name);
            Assert.Equal("Sniper_Large", unlocked.mainImage.sprite.name);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void ADamagedBuildingIsRepairedAndThenAllAreRepairedAtOnce()
        {
            Boot();
            MainHUD hud = InterfaceController.HUD;
            SiloObject repairing = Silo("3");
            SiloObject damaged = Silo("8");

            // One silo repairs itself: its bar shows the health it lacks until it is whole.
            TapTile(26, 21);
            BottomBarRepair bar = UIManager.GetByUnityToken("BottomBarRepair").GetComponentInParent<BottomBarRepair>();
            Assert.True(bar.gameObject.activeSelf);
            Assert.True(bar.barImage.fillAmount < 1f);
            Assert.True(EngineLoop.RunUntil(() => !repairing.IsRepairing(), 60f));
            Assert.Equal(600, repairing.GetHealth());

            // The other's repair bar opens the repair of all, for 60 cash.
            TapTile(30, 21);
            Assert.Equal(0.5f, bar.barImage.fillAmount);
            UIManager.InvokeButtonClick("BottomBarRepair");
            DialogRepairAll repairAll = InterfaceController.RepairAll;
            Assert.True(repairAll.IsOpen());
            Assert.Equal("60", repairAll.repairButtonCost.text);
            UIManager.InvokeButtonClick("InstantRepairButton");
            EngineLoop.Run(0.5f);
            Assert.Equal(600, damaged.GetHealth());
            Assert.Equal("40", hud.cashText.text);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void UnitsAreTrainedInTheQueueUntilTheyStandReady()
        {
            Boot();
            MainHUD hud = InterfaceController.HUD;
            Tap(hud.trainingButton);
            DialogTraining training = InterfaceController.Training;
            Assert.True(training.IsOpen());

            // The transporter's trooper and tank count 4 of the population's 10.
            Assert.EndsWith("(4/10)", training.topBarDisplayText.text);
            for (int i = 0; i < 2; i++)
            {
                UIManager.InvokeButtonClick("TrainingBuy_2");
            }
            EngineLoop.Run(0.5f);
            Assert.Equal("4600", hud.coinDisplay.text.text);
            Assert.EndsWith("(10/10)", training.topBarDisplayText.text);
            Assert.Equal(2, GameManager.GetTrainingUnits().Count);
            // Finishing both now costs the tank level's 15 cash each.
            Assert.Equal("30", training.finishNowCost.text);

            // A third tank would pass the population cap: it is locked, with the reason.
            TrainItemBuy tank = training.GetComponentsInChildren<TrainItemBuy>().Single(i => i.vo.id == "2");
            Assert.False(tank.buyButton.interactable);
            Assert.Equal(L.S("maxPopReachedTitle"), tank.lockedText.text);

            // One after the other they are trained, and stand ready in the transporter, beside the
            // trooper and the tank that were in it (base.json).
            Assert.True(EngineLoop.RunUntil(() => GameManager.GetTrainingUnits().Count == 0, 400f, 0.25f));
            Assert.Equal(new[] { "1", "2", "2", "2" }, GameManager.GetTransporterUnits().Select(u => u.unitId).OrderBy(id => id));
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void AFactorysStockIsCollectedIntoTheHudUpToTheStorageCap()
        {
            Boot();
            MainHUD hud = InterfaceController.HUD;

            // Each mine holds 200 hardware; the storage holds 300.
            TapTile(21, 27);
            Assert.Equal("200", hud.hardwareDisplay.text.text);
            TapTile(16, 27);
            Assert.Equal("300", hud.hardwareDisplay.text.text);

            // An emptied mine has nothing to give: the tap selects it instead.
            TapTile(21, 27);
            Assert.Equal("6", SelectionManager.Selected.GetServerId());
            Assert.True(SelectionManager.Selected.selectObject.activeSelf);
            Assert.Equal("300", hud.hardwareDisplay.text.text);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void AShieldAndAResourceKitAreBoughtInTheStoreForCash()
        {
            Boot();
            MainHUD hud = InterfaceController.HUD;
            Assert.Equal(L.S("none"), hud.shieldDisplay.displayText.text);

            // The HUD's shield button opens the store's shields: a day's shield for 20 cash, whose
            // time the HUD counts down.
            Tap(hud.shieldButton);
            StoreBuyableItem shield = Assert.Single(InterfaceController.Store.itemGrid.GetComponentsInChildren<StoreBuyableItem>());
            Assert.Equal("1 Day Shield", shield.titleText.text);
            Tap(shield.buyButton);
            EngineLoop.Run(0.5f);
            Assert.Equal("80", hud.cashText.text);
            Assert.Equal("1d", hud.shieldDisplay.displayText.text);
            Assert.True(EngineLoop.RunUntil(() => hud.shieldDisplay.displayText.text == "23h 59m", 61f, 0.25f));
            // A second is refused while it lasts.
            Assert.Equal(L.S("uiBuyAlreadyShield"), shield.overlayText.text);
            Tap(shield.buyButton);
            Assert.Equal("80", hud.cashText.text);
            Tap(InterfaceController.Store.closeButton);

            // The resource button opens the kits: 100 hardware for 10 cash.
            Tap(hud.resourceButton);
            StoreBuyableItem kit = Assert.Single(InterfaceController.Store.itemGrid.GetComponentsInChildren<StoreBuyableItem>());
            Assert.Equal("100 x " + ResourceManager.ResourceToName("wood"), kit.titleText.text);
            Tap(kit.buyButton);
            EngineLoop.Run(0.5f);
            Assert.Equal("100", hud.hardwareDisplay.text.text);
            Assert.Equal("70", hud.cashText.text);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void ASupplyCrateLandsOnTheBaseAndItsIconOpensItForItsCoins()
        {
            Boot();
            MainHUD hud = InterfaceController.HUD;
            // The HUD counts down to the crate (base.json); the player plays on (a tap on open
            // ground every four minutes keeps them in the game) until it lands on a free tile.
            Assert.Equal("15m", hud.crateDisplay.displayText.text);
            for (int minutes = 0; minutes < 16 && MapManager.GetCrateObject() == null; minutes += 4)
            {
                TapTile(40, 40);
                EngineLoop.RunUntil(() => MapManager.GetCrateObject() != null, 240f, 0.25f);
            }
            CrateObject crate = MapManager.GetCrateObject();
            Assert.Single(MapManager.GetObjectsAtPos(crate.GetCol(), crate.GetRow()));

            // Its icon opens it: it holds 250 coins (setup.json), goes, and the next is counted down.
            EngineLoop.Run(2f);
            UIManager.InvokeButtonClick("CrateCollectIcon");
            EngineLoop.Run(1f);
            Assert.False(crate);
            Assert.Equal("5250", hud.coinDisplay.text.text);
            Assert.Equal("15m", hud.crateDisplay.displayText.text);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void AnEncounterForcedFromTheConsoleLandsFightsTheBaseAndEndsOnItsTime()
        {
            Boot(false);
            // The HUD counts down to the next AI encounter (setup's encounter interval).
            Assert.Equal("30m", InterfaceController.HUD.encounterDisplay.displayText.text);

            // The console's encounter brings the AI's trooper, tank and sniper (setup's unit types) onto
            // the free tiles nearest the headquarters, and the base is on alert.
            Scene.TypeIntoConsole("encounter");
            Scene.TypeIntoConsole("close");
            EngineLoop.Run(1f);
            UnitObject[] invaders = MapManager.GetGridObjects().OfType<UnitObject>().Where(u => u.IsEncounterUnit()).ToArray();
            Assert.Equal(new[] { "Trooper 16,18", "Tank 16,24", "Sniper 18,16" }, invaders.Select(u => u.CoreUnit.name + " " + u.GetCol() + "," + u.GetRow()));
            Assert.True(GameManager.IsAlertMode());

            // The turret and the tank fire at each other, each for its attack (setup.json).
            TurretObject turret = MapManager.GetGridObjects().OfType<TurretObject>().Single();
            Assert.True(EngineLoop.RunUntil(() => turret.GetHealth() < 800 && invaders[1].GetHealth() < 400, 20f));
            Assert.Equal(0, (800 - turret.GetHealth()) % 60);
            Assert.Equal(0, (400 - invaders[1].GetHealth()) % 40);

            // Its time over (setup's battle time), the server takes its units off and the alert
            // ends; the player plays on meanwhile (a tap every four minutes keeps them in the game).
            for (int minutes = 0; minutes < 8 && GameManager.IsAlertMode(); minutes += 4)
            {
                TapTile(40, 40);
                EngineLoop.RunUntil(() => !GameManager.IsAlertMode(), 240f, 0.25f);
            }
            Assert.False(GameManager.IsAlertMode());
            // Its units go with the server's reply.
            Assert.True(EngineLoop.RunUntil(() => !MapManager.GetGridObjects().OfType<UnitObject>().Any(u => u.IsEncounterUnit()), 5f));
            Assert.Empty(Exceptions);
        }

        /// <summary>Opens the store from the HUD and buys a mine from the building tab.</summary>
        private static void BuyMine()
        {
            Tap(InterfaceController.HUD.storeButton);
            DialogStore store = InterfaceController.Store;
            Tap(store.categories.Single(c => c.objectType == StoreCategoryType.BUILDINGS).button);
            Tap(store.itemGrid.GetComponentsInChildren<StoreBuyableItem>(true).Single(i => i.data.name == "Mine").buyButton);
        }

        /// <summary>A finger held on a tile, which the object being placed follows.</summary>
        private static void Hold(int col, int row)
        {
            EasyTouch.FingerDown(Screen(col, row));
            EngineLoop.Run(0.2f);
            EasyTouch.FingerUp(Screen(col, row));
            EngineLoop.Step();
        }

        private static void Place(int col, int row)
        {
            Hold(col, row);
            UIManager.InvokeButtonClick("MoveModeOkay");
            EngineLoop.Run(0.5f);
        }

        /// <summary>A point past the tile's middle, so that a ghost's corner snaps to the tile's far
        /// corner, and not by the float rounding that the camera's height gives at the middle.</summary>
        private static Vector2 Screen(int col, int row)
        {
            return ScreenPoint(col + 0.6f, row + 0.6f);
        }

        /// <summary>The mine of that server id and its tile, or null.</summary>
        private static string Mine(string id)
        {
            GridObject mine = MapManager.GetGridObjects().SingleOrDefault(o => o.GetServerId() == id);
            return mine == null ? null : id + " " + mine.GetCol() + "," + mine.GetRow();
        }

        private static SiloObject Silo(string id)
        {
            return MapManager.GetGridObjects().OfType<SiloObject>().Single(o => o.GetServerId() == id);
        }

        private static BuildSlotPurchase NextSlot(DialogBuildSlots slots)
        {
            return slots.itemDisplayGrid.GetComponentsInChildren<BuildSlotPurchase>().First(s => s.buyButton.interactable && s.resourceText.text != string.Empty);
        }
    }
}
