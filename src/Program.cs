using System;
using System.Windows.Forms;

namespace Viewer
{
	/// <summary>
	/// Starts the Viewer: Viewer.exe [host] [port].
	/// </summary>
	public class Program
	{
		/// <summary>
		/// Connects to the server and runs the main window; ends with a message when the server
		/// can't be reached or refuses the Viewer.
		/// </summary>
		/// <param name="args">Optional host and port of the server</param>
		[STAThread]
		static void Main(string[] args)
		{
			string host = args.Length > 0 ? args[0] : "localhost";
			int port = args.Length > 1 ? int.Parse(args[1]) : DEFAULT_PORT;

			ViewerClient client = new ViewerClient();
			try
			{
				client.Connect(host, port);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Could not connect to the server at " + host + ":" + port + ".\n" + ex.Message, "Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			Application.Run(new FormViewer(client));
		}

		#region Member constants
		/// <summary>
		/// Port of the battle server, the same as the stand-in's default.
		/// </summary>
		private const int DEFAULT_PORT = 4000;
		#endregion
	}
}
