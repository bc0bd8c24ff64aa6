using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The two scenes as the host makes them, and their frames.
    /// </summary>
    public class StartTests : GameTest
    {
        [Fact]
        public void TheStartReachesTheLoadedBaseWithTheDataFilesObjectsOnTheirTilesAndItsResourcesOnTheHud()
        {
            Boot();

            // The device login kept the broker's account.
            Assert.Equal("1001", PlayerPrefs.GetString("UserId"));
            // The base of the game server's data (stubs/Server/Data/base.json), each object on its tile.
            Assert.Equal(new[] { "AvatarObject 26,17", "ContributorObject 27,26", "ContributorObject 33,21", "FactoryObject 16,27", "FactoryObject 21,21", "FactoryObject 21,27", "SiloObject 26,21", "SiloObject 30,21", "SpawnPadObject 30,16", "TurretObject 17,21", "UnitObject 20,17", "UnitObject 23,17" }, MapObjects());
            // The HUD shows its captions in the language loaded before it woke, the avatar's name, the
            // player's level and resources (refresh.json), and the population of the transporter's
            // trooper and tank.
            MainHUD hud = InterfaceController.HUD;
            Assert.True(hud.gameObject.activeSelf);
            Assert.Equal("Store", hud.storeButtonText.text);
            Assert.Equal("Commander", hud.nameText.text);
            Assert.Equal("Level 1", hud.levelText.text);
            Assert.Equal("5000", hud.coinDisplay.text.text);
            Assert.Equal("100", hud.cashText.text);
            Assert.Equal("4/10", hud.attackPopulationText.text);

            EngineLoop.Run(60f);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void TheTypedTouchesBuyAndPlaceAMineAndTheScreenShowsWhatTheyChanged()
        {
            Boot();
            List<string> screen = Type("screen");
            Assert.Contains("[Screen] hud/coinDisplay/text = 5000", screen);
            Assert.Contains("[Screen] [hud/storeButton]", screen);
            // Templates and hidden dialogs don't show: only the clones of the map's move buttons and notifications.
            Assert.DoesNotContain(screen, shown => shown.Contains("map/moveControl/") || shown.Contains("[map/factoryNotification]") || shown.Contains("postWalkthrough/"));
            Assert.Equal(new[] { "Nothing on the screen is named Mine/buyButton." }, Type("Mine/buyButton"));

            Type("storeButton");
            Type("buildings/button");
            Assert.Contains("[Screen] store/itemGrid/Mine/resourceText = 300", Type("screen"));
            Type("Mine/buyButton");
            // Over the headquarters the ghost's confirm button isn't interactable, and its tap places nothing.
            Type("tap 22 22");
            Assert.Contains("[Screen] [map/moveControl(Clone)/confirmButton] (not interactable)", Type("screen"));
            Type("moveControl(Clone)/confirmButton");
            Assert.True(GameManager.IsPlacingObject());
            Type("press 30 30");
            EngineLoop.Run(0.2f);
            Type("lift");
            Type("moveControl(Clone)/confirmButton");
            EngineLoop.Run(0.5f);
            Assert.Contains("[Screen] hud/coinDisplay/text = 4700", Type("screen"));
            Assert.Contains("FactoryObject 30,30", MapObjects());

            // A finger held on it picks it up, slides and leaves it; a tap beside it moves the mine there.
            Type("press 30 30");
            EngineLoop.Run(0.4f);
            Type("drag 34 30");
            EngineLoop.Run(0.4f);
            Type("lift");
            Type("tap 40 40");
            EngineLoop.Run(0.5f);
            Assert.Contains("FactoryObject 34,30", MapObjects());
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void ARepeatedButtonIsTypedByItsNumberAndTrainsTheTank()
        {
            Boot();
            Type("trainingButton");
            List<string> screen = Type("screen");
            Assert.Contains("[Screen] training/buyUnitsGrid/TrainItemBuy(Clone)/nameText = Trooper", screen);
            Assert.Contains("[Screen] training/buyUnitsGrid/TrainItemBuy(Clone) 2/nameText = Tank", screen);
            Type("TrainItemBuy(Clone) 2/buyButton");
            EngineLoop.Run(0.5f);
            Assert.Equal("2", Assert.Single(GameManager.GetTrainingUnits()).unitId);
            Assert.Contains("[Screen] hud/coinDisplay/text = 4800", Type("screen"));
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void ATypedTextFillsTheClanFormsInputFieldAndEditsTheClan()
        {
            Boot();
            Type("tap 22 22");
            Type("clanButton");
            EngineLoop.Run(0.5f);
            Type("editButton");
            Assert.Contains("[Screen] clanInfo/creationToggle/onState/creationUI/nameInputText = Blue Hawks (input field)", Type("screen"));
            Type("descriptionInputText = Hawks only.");
            Type("createButton");
            EngineLoop.Run(0.5f);
            Assert.Contains("[Screen] clanInfo/descriptionText = Hawks only.", Type("screen"));
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void ALockReasonABarLabelAndAnEnemyTooltipShowOnlyWithTheirButtonOrContainer()
        {
            Boot();
            Assert.DoesNotContain(Type("screen"), l => l.Contains("enemyCoinsTooltipButton"));
            Type("tap 22 22");
            List<string> bar = Type("screen").Where(l => l.StartsWith("[Screen] BottomBarHeadquarters(Clone)/") && l.Contains(" = ")).ToList();
            Assert.Equal(new[] { "Info", "Upgrade", "Abilities", "Clan", "Headquarters", "Health" }, bar.Select(l => l.Split(" = ")[1]));

            // Four troopers fill the barracks to 8/10, too full for a tank; a cancel frees the room.
            Type("trainingButton");
            for (int i = 0; i < 4; i++)
            {
                Type("TrainItemBuy(Clone)/buyButton");
            }
            Assert.True(EngineLoop.RunUntil(() => GameManager.GetTrainingUnits().Count == 4, 5f));
            Assert.Contains("[Screen] training/buyUnitsGrid/TrainItemBuy(Clone) 2/lockedContainer/lockedText = Barracks full", Type("screen"));
            Type("cancelBtn");
            Assert.True(EngineLoop.RunUntil(() => GameManager.GetTrainingUnits().Count == 3, 5f));
            List<string> screen = Type("screen");
            Assert.Contains("[Screen] [training/buyUnitsGrid/TrainItemBuy(Clone) 2/buyButton]", screen);
            Assert.DoesNotContain(screen, l => l.Contains("TrainItemBuy(Clone) 2/lockedContainer"));
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void AConsoleEntryWhoseHandlerThrowsIsLoggedAndTheGameGoesOn()
        {
            Boot(false);
            Type("ab", true);
            Assert.Contains(Exceptions, e => e.StartsWith("NullReferenceException"));
            Assert.Contains("[Screen] hud/coinDisplay/text = 5000", Type("screen", true));
        }

        /// <summary>One line typed into the host, the frame that takes it and the next (which lifts a tap's finger); the lines that it printed for the player.</summary>
        private static List<string> Type(string line, bool development = false)
        {
            StringWriter printed = new StringWriter();
            TextWriter standardOutput = System.Console.Out;
            System.Console.SetOut(printed);
            Touchscreen.Type(line, development);
            EngineLoop.Step();
            Touchscreen.Frame();
            EngineLoop.Step();
            System.Console.SetOut(standardOutput);
            return printed.ToString().Split(System.Environment.NewLine).Where(l => l.StartsWith("[Screen]") || l.StartsWith("Nothing")).ToList();
        }

        [Fact]
        public void TheViewerCyclesLoadsRecoloursAndAnimatesTheUnitsByTheCaptionsClicked()
        {
            float start = Time.time;
            Scene.CreateViewer();
            EngineLoop.Step();
            Assert.Equal(new[] { "Trooper" }, Scene.ChangedScreenTexts());
            Assert.Equal(new[] { "Tank" }, Click(">"));
            Assert.Equal(new[] { "Trooper" }, Click("<"));

            // Loading the unit puts it on the turntable and shows its colours (the two schemes' values).
            Assert.Equal(2, Click("Load unit").Count(t => t == "Red: 0.5 Green: 0.5 Blue: 0.5"));
            GameObject viewer = GameObject.Find("UnitViewer");
            Transform trooper = viewer.transform.Find("Trooper(Clone)");
            Material skin = trooper.Find("Body").GetComponent<Renderer>().material;
            Assert.Equal(new[] { "Red: 1 Green: 0.1 Blue: 0.1", "Red: 0.1 Green: 0.35 Blue: 1" }, Click("Optimus"));
            Assert.Equal(new Color(1f, 0.1f, 0.1f, 1f), skin.GetColor("_EyeColor"));
            Assert.Equal(new[] { "Red: 0.1 Green: 0.35 Blue: 1", "Red: 1 Green: 0.1 Blue: 0.1" }, Click("[Invert]"));
            Assert.Equal(new Color(1f, 0.1f, 0.1f, 1f), skin.GetColor("_SkinColor"));
            Assert.Equal(2, Click("Random Colour Scheme").Count);

            Animation animation = trooper.GetComponent<Animation>();
            Click("Walk");
            Assert.True(animation.IsPlaying("Walk"));
            Click("Die");
            Assert.True(animation.IsPlaying("Die"));

            // Landed from the parachute that it loaded with, it parachutes in again from above the
            // turntable and lands; teleported out, it shrinks away.
            EngineLoop.Run(2.5f);
            Click("Teleport In");
            Assert.True(trooper.position.y > 1f);
            EngineLoop.Run(2.5f);
            Assert.Equal(0f, trooper.position.y, 3);
            Click("Teleport Out");
            EngineLoop.Run(1.5f);
            Assert.Equal(0.01f, trooper.localScale.x, 3);

            // The next unit replaces it, with the colours chosen; the avatar's "Next" is not on the screen.
            Click(">");
            Click("Load unit");
            Transform tank = Assert.Single(viewer.transform.Cast<Transform>());
            Assert.Equal("Tank(Clone)", tank.name);
            Assert.Equal(skin.GetColor("_EyeColor"), tank.Find("Hull").GetComponent<Renderer>().material.GetColor("_EyeColor"));
            Assert.Empty(Click("Next"));

            // The camera orbits the turning viewer at its distance.
            Vector3 camera = GameObject.Find("MainCamera").transform.position;
            Assert.Equal(5f, (camera - viewer.transform.position).magnitude, 3);
            Assert.Equal(20f * (Time.time - start) % 360f, viewer.transform.eulerAngles.y, 1);
            Assert.Empty(Exceptions);
        }

        /// <summary>Clicks the caption and runs the frame that takes it and the one that draws its result; the screen's changed texts.</summary>
        private static List<string> Click(string caption)
        {
            GUIScreen.Click(caption);
            EngineLoop.Step();
            EngineLoop.Step();
            return Scene.ChangedScreenTexts();
        }
    }
}
