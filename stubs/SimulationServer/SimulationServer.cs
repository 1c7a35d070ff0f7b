// STAND-IN for the battle server, which is a game's server and is not rebuilt here. It serves a
// fixed state read from a scenario file, so that the Viewer has something real to talk to over
// TCP. Nothing moves or fights unless a person edits the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace SimulationServer
{
	/// <summary>
	/// Serves the state in a scenario file to one client at a time: SimulationServer &lt;scenario file&gt; [port].
	/// </summary>
	public class SimulationServer
	{
		#region Construction

		/// <summary>
		/// Default constructor of SimulationServer: reads the scenario file.
		/// </summary>
		/// <param name="scenarioFile">Path of the scenario file</param>
		public SimulationServer(string scenarioFile)
		{
			m_scenarioFile = scenarioFile;
			Load();
		}

		#endregion

		static void Main(string[] args)
		{
			SimulationServer server = new SimulationServer(args[0]);
			TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : DEFAULT_PORT);
			listener.Start();
			Console.WriteLine("Serving " + args[0] + " on " + listener.LocalEndpoint);
			server.Run(listener);
		}

		/// <summary>
		/// Serves the clients of a started listener, one after another, for ever.
		/// </summary>
		/// <param name="listener">Listener already started</param>
		public void Run(TcpListener listener)
		{
			while (true)
			{
				using (TcpClient client = listener.AcceptTcpClient())
				{
					try
					{
						Serve(client.GetStream());
					}
					catch (IOException)
					{
						// The client went away
					}
				}
			}
		}

		/// <summary>
		/// Accepts or refuses the client, then answers its requests until it goes away.
		/// </summary>
		private void Serve(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			BinaryWriter writer = new BinaryWriter(stream);
			string name = reader.ReadString();
			int version = reader.ReadInt32();
			MemoryStream reply = new MemoryStream();
			BinaryWriter replyWriter = new BinaryWriter(reply);
			bool accepted = name == CLIENT_NAME && version == CLIENT_VERSION;
			replyWriter.Write(accepted ? 1 : 0);
			replyWriter.Write(accepted ? "" : "Only " + CLIENT_NAME + " version " + CLIENT_VERSION + " is served, not " + name + " version " + version + ".");
			WriteFrame(writer, reply);
			if (!accepted)
				return;

			while (true)
			{
				int messageID = reader.ReadInt32();
				reader.ReadBytes(reader.ReadInt32());
				if (File.GetLastWriteTimeUtc(m_scenarioFile) != m_loadedTime)
				{
					try
					{
						Load();
					}
					catch (Exception ex)
					{
						Console.WriteLine("Scenario not read again: " + ex.Message);
					}
				}

				reply = new MemoryStream();
				replyWriter = new BinaryWriter(reply);
				switch (messageID)
				{
					case GET_QUEUED_MESSAGES:
						replyWriter.Write(m_messages.Count);
						foreach (string message in m_messages)
							replyWriter.Write(message);
						m_messages.Clear();
						break;
					case GET_SIMULATION_STATE:
						replyWriter.Write(m_state);
						break;
					case GET_QUEUED_EXPLOSIONS:
						replyWriter.Write(m_explosions.Count);
						foreach (byte[] explosion in m_explosions)
							replyWriter.Write(explosion);
						m_explosions.Clear();
						break;
					default:
						return;
				}
				WriteFrame(writer, reply);
			}
		}

		private static void WriteFrame(BinaryWriter writer, MemoryStream body)
		{
			writer.Write((int)body.Length);
			writer.Write(body.ToArray());
			writer.Flush();
		}

		/// <summary>
		/// Reads the scenario file: the state replaces the old one, its messages and explosions
		/// join the queues.
		/// </summary>
		private void Load()
		{
			DateTime loadedTime = File.GetLastWriteTimeUtc(m_scenarioFile);
			MemoryStream field = new MemoryStream();
			MemoryStream robots = new MemoryStream();
			MemoryStream munitions = new MemoryStream();
			int numRobots = 0;
			int numMunitions = 0;
			List<string> messages = new List<string>();
			List<byte[]> explosions = new List<byte[]>();

			string[] lines = File.ReadAllLines(m_scenarioFile);
			for (int lineIndex=0; lineIndex<lines.Length; lineIndex++)
			{
				string line = lines[lineIndex].Split('#')[0].Trim();
				string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
					continue;
				try
				{
					switch (words[0])
					{
						case "field":
							Write(field, words, "dd");
							break;
						case "robot":
							Write(robots, words, "issxddddddddddi");
							numRobots++;
							break;
						case "munition":
							Write(munitions, words, "dd");
							numMunitions++;
							break;
						case "message":
							messages.Add(line.Substring(words[0].Length).Trim());
							break;
						case "explosion":
							explosions.Add(Write(new MemoryStream(), words, "ddi").ToArray());
							break;
						default:
							throw new FormatException("unknown item " + words[0]);
					}
				}
				catch (Exception ex)
				{
					throw new FormatException(m_scenarioFile + " line " + (lineIndex+1) + ": " + ex.Message);
				}
			}

			if (field.Length != 16)
				throw new FormatException(m_scenarioFile + ": one field line is needed");
			MemoryStream state = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(state);
			writer.Write(field.ToArray());
			writer.Write(numRobots);
			writer.Write(robots.ToArray());
			writer.Write(numMunitions);
			writer.Write(munitions.ToArray());
			m_state = state.ToArray();
			m_messages.AddRange(messages);
			m_explosions.AddRange(explosions);
			m_loadedTime = loadedTime;
		}

		/// <summary>
		/// Writes the values that follow an item's keyword, one a letter of types: i an int, x a
		/// hexadecimal int, d a double, s a string.
		/// </summary>
		private static MemoryStream Write(MemoryStream stream, string[] words, string types)
		{
			if (words.Length != types.Length + 1)
				throw new FormatException(words[0] + " takes " + types.Length + " values");
			BinaryWriter writer = new BinaryWriter(stream);
			for (int index=0; index<types.Length; index++)
			{
				string word = words[index+1];
				switch (types[index])
				{
					case 'i': writer.Write(int.Parse(word, CultureInfo.InvariantCulture)); break;
					case 'x': writer.Write(int.Parse(word, NumberStyles.HexNumber, CultureInfo.InvariantCulture)); break;
					case 'd': writer.Write(double.Parse(word, CultureInfo.InvariantCulture)); break;
					default: writer.Write(word); break;
				}
			}
			return stream;
		}

		#region Member data
		private string			m_scenarioFile;
		private DateTime		m_loadedTime;
		/// <summary>
		/// Body of the GetSimulationState reply.
		/// </summary>
		private byte[]			m_state;
		private List<string>	m_messages = new List<string>();
		private List<byte[]>	m_explosions = new List<byte[]>();
		#endregion

		#region Member constants
		private const int DEFAULT_PORT = 4000;
		private const string CLIENT_NAME = "Viewer";
		private const int CLIENT_VERSION = 2;
		private const int GET_QUEUED_MESSAGES = 1;
		private const int GET_SIMULATION_STATE = 2;
		private const int GET_QUEUED_EXPLOSIONS = 3;
		#endregion
	}
}
