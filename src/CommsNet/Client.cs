using System;
using System.IO;
using System.Net.Sockets;

namespace CommsNet
{
	/// <summary>
	/// A named client of a server over TCP. Each request is a frame of message ID, byte count and
	/// bytes, answered by a frame of byte count and bytes.
	/// </summary>
	public class Client
	{
		#region Construction

		/// <summary>
		/// Default constructor of Client.
		/// </summary>
		/// <param name="name">Name the client gives the server</param>
		/// <param name="version">Protocol version the client gives the server</param>
		public Client(string name, int version)
		{
			// Record parameters
			m_name = name;
			m_version = version;
		}

		#endregion

		/// <summary>
		/// Connects to the server and introduces the client by name and version.
		/// </summary>
		/// <param name="host">Host name or address of the server</param>
		/// <param name="port">TCP port of the server</param>
		/// <exception cref="Exception">The server refused the client; the message is its reason</exception>
		public void Connect(string host, int port)
		{
			m_tcpClient = new TcpClient();
			m_tcpClient.Connect(host, port);
			NetworkStream stream = m_tcpClient.GetStream();
			m_reader = new BinaryReader(stream);
			m_writer = new BinaryWriter(stream);

			// The server answers 1 to accept, or 0 and its reason
			m_writer.Write(m_name);
			m_writer.Write(m_version);
			m_writer.Flush();
			Message ackMessage = ReadFrame();
			int accepted = ackMessage.GetInt();
			string reason = ackMessage.GetString();
			if (accepted == 0)
			{
				Disconnect();
				throw new Exception(reason);
			}
		}

		/// <summary>
		/// Closes the connection to the server.
		/// </summary>
		public void Disconnect()
		{
			if (m_tcpClient != null)
				m_tcpClient.Close();
		}

		/// <summary>
		/// Sends a request to the server and waits for its reply.
		/// </summary>
		/// <param name="messageID">ID of the request</param>
		/// <param name="message">Body of the request</param>
		/// <returns>Reply of the server</returns>
		protected Message SendMessage(int messageID, Message message)
		{
			m_writer.Write(messageID);
			m_writer.Write(message.Bytes.Length);
			m_writer.Write(message.Bytes);
			m_writer.Flush();
			return ReadFrame();
		}

		/// <summary>
		/// Reads one reply frame.
		/// </summary>
		private Message ReadFrame()
		{
			int numBytes = m_reader.ReadInt32();
			byte[] bytes = m_reader.ReadBytes(numBytes);
			if (bytes.Length < numBytes)
				throw new EndOfStreamException("The server closed the connection.");
			return new Message(bytes);
		}

		#region Member data
		private string			m_name;
		private int				m_version;
		private TcpClient		m_tcpClient;
		private BinaryReader	m_reader;
		private BinaryWriter	m_writer;
		#endregion
	}
}
