using com.raldaRex.dv8.game;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The broker login of the start. GameController.Start stops before it (see StartTests), so
    /// the test joins the rest of its lines (StartJoin), with the broker stand-in on a free port.
    /// </summary>
    public class BrokerTests : EngineTest
    {
        [Fact]
        public void TheLoginReachesTheCredentialsAndTheServerLookupThenStopsAtTheConnectionsFirstUICall()
        {
            Broker broker = Broker.Start(0);
            string stop;
            try
            {
                stop = StartJoin.Boot(broker.Url);
            }
            finally
            {
                broker.Stop();
            }

            // The device login (new credentials, kept) gave the broker's account to LoadWithCredentials.
            Assert.NotEqual(string.Empty, PlayerPrefs.GetString("UserLogin", string.Empty));
            Assert.Equal("1001", GameManager.UserId);
            Assert.Equal("1001", PlayerPrefs.GetString("UserId"));
            Assert.False(string.IsNullOrEmpty(GameManager.AccessToken));

            // The server lookup named the game server, and SFS2XConnector.Connect stopped at the UI
            // before SmartFox's Connect: clearing the map (SFS2XConnector.cs:66) deselects through
            // the map UI.
            Assert.NotNull(stop);
            Assert.Contains("at InterfaceController.get_Map()", stop);
            Assert.Contains("SFS2XConnector.Connect(", stop);
            Assert.Contains("BrokerConnector.ServerInfoRequestSucceeded(", stop);
        }
    }
}
