using System.Collections;
using System.Collections.Specialized;
using System.Drawing;

namespace Viewer
{
	/// <summary>
	/// Handles sending and receiving of messages between the client and the server.
	/// </summary>
	public class ViewerClient : CommsNet.Client
	{
		#region Construction

		/// <summary>
		/// Default constructor of ViewerClient.
		/// </summary>
		public ViewerClient() : base("Viewer", VIEWER_VERSION)
		{

		}
		#endregion

		/// <summary>
		/// Sends GetQueuedMessages request to the server and returns the response.
		/// </summary>
		/// <returns>Contents of queued messages</returns>
		public StringCollection GetQueuedMessages()
		{
			// Get remote messages
			CommsNet.Message requestMessage = new CommsNet.Message();
			// The reply is an int count followed by that many strings. With a count of zero the
			// collection is empty.
			CommsNet.Message ackMessage = SendMessage((int)ViewerMessageIDs_e.eGetQueuedMessages, requestMessage);

			// Read response message
			StringCollection messages = new StringCollection();
			int numMessages = ackMessage.GetInt();
			for (int messageIndex=0; messageIndex<numMessages; messageIndex++)
				messages.Add(ackMessage.GetString());
			return messages;
		}

		/// <summary>
		/// Sends GetSimulationState request to the server and returns the response.
		/// </summary>
		/// <returns>Current state of simulation</returns>
		public Simulation GetSimulationState()
		{
			// Get simulation state
			CommsNet.Message requestMessage = new CommsNet.Message();
			// The fields are read in exactly the order the server writes them. Reading one field
			// too many or too few shifts every later value, so this sequence must match the server
			// message.
			CommsNet.Message ackMessage = SendMessage((int)ViewerMessageIDs_e.eGetSimulationState, requestMessage);

			// Read response message into a simulation object
			Simulation simulation = new Simulation();
			simulation.PlayingFieldWidth = ackMessage.GetDouble();
			simulation.PlayingFieldHeight = ackMessage.GetDouble();
			int numRobots = ackMessage.GetInt();
			for (int robotIndex=0; robotIndex<numRobots; robotIndex++)
			{
				int ID					= ackMessage.GetInt();
				string name				= ackMessage.GetString();
				string owner			= ackMessage.GetString();
				// Setting the top byte to 0xFF makes the colour fully opaque whatever alpha the
				// server sends. The unchecked cast to int keeps the bit pattern as it is.
				Color colour            = Color.FromArgb((int)(ackMessage.GetInt() | 0xFF000000));
				double health			= ackMessage.GetDouble();
				double x				= ackMessage.GetDouble();
				double y				= ackMessage.GetDouble();
				double orientation		= ackMessage.GetDouble();
				double sensorOrientation= ackMessage.GetDouble();
				double sensorRange		= ackMessage.GetDouble();
				double sensorBeamWidth	= ackMessage.GetDouble();
				double energy			= ackMessage.GetDouble();
				double batteryCapacity	= ackMessage.GetDouble();
				double turretOrientation = ackMessage.GetDouble();
				int numKills				= ackMessage.GetInt();
				Robot robot				= new Robot(ID, name, owner, colour, health, x, y, orientation, sensorOrientation, sensorRange, sensorBeamWidth, energy, batteryCapacity, turretOrientation, numKills);
				simulation.AddRobot(robot);
			}
			// The munition count follows directly after the last robot. Each munition carries only
			// its x and y position.
			int numMunitions = ackMessage.GetInt();
			for (int munitionIndex=0; munitionIndex<numMunitions; munitionIndex++)
			{
				double x				= ackMessage.GetDouble();
				double y				= ackMessage.GetDouble();
				Munition munition		= new Munition(x, y);
				simulation.AddMunition(munition);
			}
			return simulation;
		}

		/// <summary>
		/// Sends a GetQueuedExplosions request and returns the response.
		/// </summary>
		/// <returns>ArrayList of ExplosionData objects</returns>
		public ArrayList GetQueuedExplosions()
		{
			// Get explosions
			CommsNet.Message requestMessage = new CommsNet.Message();
			CommsNet.Message ackMessage = SendMessage((int)ViewerMessageIDs_e.eGetQueuedExplosions, requestMessage);
			// Each explosion is read as x, then y, then a type value that is expected to be one of
			// ExplosionType_e.
			int numExplosions = ackMessage.GetInt();
			ArrayList explosions = new ArrayList();
			for (int explosionIndex=0; explosionIndex<numExplosions; explosionIndex++)
			{
				ExplosionData explosion = new ExplosionData();
				explosion.m_positionX = ackMessage.GetDouble();
				explosion.m_positionY = ackMessage.GetDouble();
				// The type is kept as a raw int and is not checked against ExplosionType_e.
				explosion.m_type = ackMessage.GetInt();
				explosions.Add(explosion);
			}
			return explosions;
		}

		public enum ExplosionType_e
		{
			eMunitionDetonation = 1,
			eRobotDestruction = 2
		}

		public class ExplosionData
		{
			public double m_positionX;
			public double m_positionY;
			public int m_type;
		}

		/// <summary>
		/// These numbers are the request IDs sent to the server, so they must match the server's
		/// values.
		/// </summary>
		private enum ViewerMessageIDs_e
		{
			eGetQueuedMessages		= 1,
			eGetSimulationState		= 2,
			eGetQueuedExplosions	= 3
		}

		/// <summary>
		/// Passed to the base client as the protocol version, together with the "Viewer" client
		/// name.
		/// </summary>
		private static int VIEWER_VERSION = 2;
	}
}
