using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Viewer.Tests
{
	/// <summary>
	/// Starts the stand-in battle server on a free loopback port with a scenario written to a
	/// temporary file, and connects a Viewer to it.
	/// </summary>
	internal class StandIn
	{
		public StandIn(string scenario)
		{
			m_scenarioFile = Path.GetTempFileName();
			File.WriteAllText(m_scenarioFile, scenario);
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			SimulationServer.SimulationServer server = new SimulationServer.SimulationServer(m_scenarioFile);
			new Thread(() => server.Run(listener)) { IsBackground = true }.Start();
			m_port = ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		public ViewerClient ConnectViewer()
		{
			ViewerClient client = new ViewerClient();
			client.Connect("localhost", m_port);
			return client;
		}

		/// <summary>
		/// Replaces the scenario as a person editing the file would.
		/// </summary>
		public void Edit(string scenario)
		{
			File.WriteAllText(m_scenarioFile, scenario);
			File.SetLastWriteTimeUtc(m_scenarioFile, File.GetLastWriteTimeUtc(m_scenarioFile).AddSeconds(1));
		}

		public int Port
		{
			get { return m_port; }
		}

		private string	m_scenarioFile;
		private int		m_port;
	}
}
