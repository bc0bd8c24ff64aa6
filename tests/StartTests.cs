using System;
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
        public void TheStartReachesTheLoadedBaseWithTheDataFilesObjectsAndResources()
        {
            Boot();

            List<string> objects = MapManager.GetGridObjects().Select(o => o.GetType().Name + "@" + o.GetCol() + "," + o.GetRow()).ToList();
            Console.WriteLine(string.Join(" ", objects));
            MainHUD hud = InterfaceController.HUD;
            Console.WriteLine(hud.nameText.text + "|" + hud.levelText.text + "|" + hud.coinDisplay.text.text + "|" + hud.cashText.text + "|" + hud.hardwareDisplay.text.text + "|" + hud.gameObject.activeSelf);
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
