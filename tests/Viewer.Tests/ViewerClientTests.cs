/*
 * Checks ViewerClient against a StandIn server serving SCENARIO. The tests cover the decoded state
 * and where Simulation.Render draws it, the one-time hand-out of messages and explosions, and how
 * Connect fails when it is refused or when nothing is listening.
 */
using System;
using System.Linq;
using System.Net;
using System.Drawing;
using System.Net.Sockets;
using Xunit;

namespace Viewer.Tests
{
	public class ViewerClientTests
	{
		/// <summary>
		/// Text after '#' is ignored. Each robot line gives an ID, name, owner, hexadecimal colour,
		/// ten doubles and a kill count, and each message line keeps the words after its keyword.
		/// </summary>
		internal const string SCENARIO =
			"field 20 10  # centred on the origin\n" +
			"robot 7 Alpha alice FF0000 90.5 -4 0 0 0 2 0.2 80 100 0.25 3\n" +
			"robot 9 Bravo bob 0000FF 40 4 2 1.5708 0.1 3 0.4 12.5 50 -0.5 1\n" +
			"munition 2 -3\n" +
			"munition -6 3\n" +
			"message Battle started\n" +
			"message Alpha hit Bravo\n" +
			"explosion 0 -3 1\n" +
			"explosion -6 -2.5 2\n";

		/// <summary>
		/// Connects as version 1, while the server accepts only version 2, so it is refused.
		/// </summary>
		private class OtherVersionClient : CommsNet.Client
		{
			public OtherVersionClient() : base("Viewer", 1)
			{
			}
		}

		/// <summary>
		/// True when the colour is at the pixel or one of its neighbours.
		/// </summary>
		internal static bool Near(Bitmap bitmap, int x, int y, Color colour)
		{
			// Checks the 3 x 3 block around the pixel, so an edge one pixel off still matches.
			for (int dx=-1; dx<=1; dx++)
				for (int dy=-1; dy<=1; dy++)
					if (bitmap.GetPixel(x+dx, y+dy).ToArgb() == colour.ToArgb())
						return true;
			return false;
		}

		[Fact]
		public void StateIsReadInTheOrderTheServerWritesIt()
		{
			Simulation simulation = new StandIn(SCENARIO).ConnectViewer().GetSimulationState();

			Assert.Equal(20.0, simulation.PlayingFieldWidth);
			Assert.Equal(10.0, simulation.PlayingFieldHeight);
			// IDs come in file order.
			Assert.Equal("7,9", simulation.GetRobotIDsString());
			Robot alpha = simulation.GetRobotByID(7);
			Robot bravo = simulation.GetRobotByID(9);
			Assert.Equal(new object[] { "Alpha", "alice", 90.5, 80.0, 100.0, 0.25, 3 }, new object[] { alpha.Name, alpha.Owner, alpha.Health, alpha.Energy, alpha.BatteryCapacity, alpha.TurretOrientation, alpha.NumKills });
			Assert.Equal(new object[] { "Bravo", "bob", 40.0, 12.5, 50.0, -0.5, 1 }, new object[] { bravo.Name, bravo.Owner, bravo.Health, bravo.Energy, bravo.BatteryCapacity, bravo.TurretOrientation, bravo.NumKills });

			// Positions, orientations and colours show where the robots and munitions are drawn
			Bitmap bitmap = new Bitmap(220, 120);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.White);
				simulation.Render(g, new Point(110, 60), 10.0);
			}
			// At scale 10 about (110, 60), Alpha at (-4, 0) lands at (70, 60), Bravo at (4, 2) at
			// (150, 80), and the munitions at (2, -3) and (-6, 3) at (130, 30) and (50, 90).
			Assert.True(Near(bitmap, 70, 63, Color.FromArgb(255, 255, 0, 0)), "Alpha's body, opaque red");
			Assert.True(Near(bitmap, 147, 80, Color.FromArgb(255, 0, 0, 255)), "Bravo's body, opaque blue, turned a quarter");
			Assert.True(Near(bitmap, 130, 30, Color.Red), "first munition");
			Assert.True(Near(bitmap, 50, 90, Color.Red), "second munition");
		}

		[Fact]
		public void MessagesAreHandedOutOnceAndInOrder()
		{
			ViewerClient client = new StandIn(SCENARIO).ConnectViewer();

			Assert.Equal(new[] { "Battle started", "Alpha hit Bravo" }, client.GetQueuedMessages().Cast<string>());
			// The server clears its queue once it has sent it, so a second request gets none.
			Assert.Empty(client.GetQueuedMessages());
		}

		[Fact]
		public void ExplosionsAreHandedOutOnceWithTheirTypes()
		{
			ViewerClient client = new StandIn(SCENARIO).ConnectViewer();

			ViewerClient.ExplosionData[] explosions = (ViewerClient.ExplosionData[])client.GetQueuedExplosions().ToArray(typeof(ViewerClient.ExplosionData));
			Assert.Equal(2, explosions.Length);
			// Type 1 in the scenario comes back as a munition detonation, and type 2 as a robot
			// destruction.
			Assert.Equal(new object[] { 0.0, -3.0, (int)ViewerClient.ExplosionType_e.eMunitionDetonation }, new object[] { explosions[0].m_positionX, explosions[0].m_positionY, explosions[0].m_type });
			Assert.Equal(new object[] { -6.0, -2.5, (int)ViewerClient.ExplosionType_e.eRobotDestruction }, new object[] { explosions[1].m_positionX, explosions[1].m_positionY, explosions[1].m_type });
			Assert.Empty(client.GetQueuedExplosions());
		}

		[Fact]
		public void ConnectingFailsWithTheServersReasonOrWhenNoServerAnswers()
		{
			StandIn standIn = new StandIn(SCENARIO);

			Exception refusal = Assert.Throws<Exception>(() => new OtherVersionClient().Connect("localhost", standIn.Port));
			Assert.Contains("not Viewer version 1", refusal.Message);

			// Starting and stopping a listener on port 0 yields a port with nothing listening, so
			// Connect raises a SocketException.
			TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			int port = ((IPEndPoint)closed.LocalEndpoint).Port;
			closed.Stop();
			Assert.ThrowsAny<SocketException>(() => new ViewerClient().Connect("localhost", port));
		}
	}
}
