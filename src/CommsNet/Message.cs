using System.IO;

namespace CommsNet
{
	/// <summary>
	/// The body of a request or a reply. A reply's values are read back in the order the server
	/// wrote them, little-endian as BinaryWriter writes them.
	/// </summary>
	public class Message
	{
		#region Construction

		/// <summary>
		/// Default constructor of Message: an empty body.
		/// </summary>
		public Message() : this(new byte[0])
		{
		}

		/// <summary>
		/// Constructor of Message over the bytes of a received frame.
		/// </summary>
		/// <param name="bytes">Body of the frame</param>
		internal Message(byte[] bytes)
		{
			m_bytes = bytes;
			m_reader = new BinaryReader(new MemoryStream(bytes));
		}

		#endregion

		/// <summary>
		/// Reads the next value as a 4-byte int.
		/// </summary>
		public int GetInt()
		{
			return m_reader.ReadInt32();
		}

		/// <summary>
		/// Reads the next value as an 8-byte double.
		/// </summary>
		public double GetDouble()
		{
			return m_reader.ReadDouble();
		}

		/// <summary>
		/// Reads the next value as a length-prefixed UTF-8 string.
		/// </summary>
		public string GetString()
		{
			return m_reader.ReadString();
		}

		#region Properties

		internal byte[] Bytes
		{
			get { return m_bytes; }
		}

		#endregion

		#region Member data
		private byte[]			m_bytes;
		private BinaryReader	m_reader;
		#endregion
	}
}
