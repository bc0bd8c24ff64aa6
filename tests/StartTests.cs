using System.Collections.Generic;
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
            IEnumerable<string> objects = MapManager.GetGridObjects().Select(o => o.GetType().Name + " " + o.GetCol() + "," + o.GetRow());
            Assert.Equal(new[] { "FactoryObject 21,21", "SiloObject 26,21", "TurretObject 17,21", "UnitObject 20,17", "UnitObject 23,17" }, objects.OrderBy(o => o));
            // The HUD shows the map's name, the player's level and resources (refresh.json).
            MainHUD hud = InterfaceController.HUD;
            Assert.True(hud.gameObject.activeSelf);
            Assert.Equal("Home Base", hud.nameText.text);
            Assert.Equal("Level 1", hud.levelText.text);
            Assert.Equal("5000", hud.coinDisplay.text.text);
            Assert.Equal("100", hud.cashText.text);

            EngineLoop.Run(60f);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void TheViewerSceneRunsItsFramesWithTheCameraOrbitingTheViewer()
        {
            Scene.CreateViewer();
            EngineLoop.Run(2f);

            Assert.Empty(Exceptions);
            // CameraOrbit eases out to its distance from its target, the viewer.
            Vector3 camera = GameObject.Find("MainCamera").transform.position;
            Vector3 viewer = GameObject.Find("UnitViewer").transform.position;
            Assert.Equal(5f, (camera - viewer).magnitude, 3);
        }
    }
}
