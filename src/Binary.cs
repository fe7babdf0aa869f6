using System;
using System.IO; // MemoryStream, BinaryWriter
using System.Collections; // Hashtable
using System.Collections.Generic; // List
using System.Text; // Encoding

/*
 * TCP/BINARY CONNECTOR HELPER METHODS
 *
 * Since TCP sends as a stream of bytes we need to create our own protocols
 *	so we know when one data packet ends and another starts. It's call
 *	Packet framed (TCP already has another protocol called message framing
 *	which should be used if you want to send byte for byte the same in another
 *	language).
 *
 * For this example I've called the frame PCK. The frame starts with
 *	an Unsigned Short (2 bytes, 0..65535) which is the size of the incoming
 *	packet. This means that data packets are limited to 65535 bytes in size.
 *	This frame is wrapped around the entire packet so if we have a normal
 *	packet of 1480 bytes then when we send it through the wire it would
 *	really be 1482 bytes [size[2] + packet[1480] = 1482].
 * 
 * These methods help us be efficient with our CPU processing time while
 *	changing packet size in every project.
 *	
 ** PCK FRAME
 * BYTE		DESCRIPTION
 * [0..1]	Unsigned Short [0..65535] - size of incoming packet
 * ---
 * [..]		these bytes are the size of the packet from before
 */

/// <summary>
/// A helper class to make sure our outgoing packets have
///	the correct sizes. And to make sure we're processing
///	incoming packets correctly.
/// </summary>
public static class Binary
{
	/// <summary>
	/// Converts the normal packet send over the network to
	///	a packet that has a size header in it. This allows
	///	for us to process incoming packets correctly and
	///	to avoid common exploits. This is a static method
	///	so that we don't make temporary helper classes that
	///	need to update every single time we change packets.
	/// </summary>
	/// <param name="data">the old packet without the size header</param>
	/// <returns>the packet ready for TCP travels</returns>
	public static byte[] ToPCK(byte[] data)
	{
		// create new memory stream and binary writer around the stream
		using (MemoryStream stream = new MemoryStream())
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			// write the size of the data as the first header to the stream
			writer.Write((ushort)data.Length);
			
			// write the actual data
			writer.Write(data);
			
			// turn the data into an array
			writer.Flush();
			// The stream has to be rewound after writing, or Read would start at the end and copy
			// nothing.
			stream.Position = 0;
			byte[] raw = new byte[stream.Length];
			// The result is the 2-byte little-endian length followed by the payload, so a
			// 1480-byte payload comes out as 1482 bytes.
			stream.Read(raw, 0, raw.Length);
			
			// return the data
			return raw;
		}
	}

	/// <summary>
	/// Validates the tcp packet to make sure everything was sent correctly.
	///	If the system is still waiting on more packets it will return false
	///	so that our external classes can decide when to process the packet.
	/// </summary>
	/// <param name="data"></param>
	/// <returns>false if need more bytes, else true</returns>
	public static bool IsPCK(byte[] data)
	{
		// data must hold at least the 2 header bytes, or ReadUInt16 throws EndOfStreamException
		// instead of returning false.
		using (MemoryStream stream = new MemoryStream(data))
		using (BinaryReader reader = new BinaryReader(stream))
		{
			// read the size of the incoming packet
			ushort size = reader.ReadUInt16();
			
			// say that we have a full packet if we have all
			//	of the bytes we expected
			return data.Length >= 2 + size; // WARNING: hard coded in header size
		}
	}

	/// <summary>
	/// Strips the header off a TCP packet and returns just the
	///	packet that you wanted sent. Makes it so that you don't
	///	have to process the size header externally.
	/// </summary>
	/// <param name="data">packet with header</param>
	/// <returns>just the packet and not the header</returns>
	public static byte[] FromPCK(byte[] data)
	{
		// FromPCK only handles the first frame. Any bytes after size+2 are ignored, and the caller
		// has to use TailPCK to reach them.
		using (MemoryStream stream = new MemoryStream(data))
		using (BinaryReader reader = new BinaryReader(stream))
		{
			// read the size of the incoming packet
			ushort size = reader.ReadUInt16();
			
			// read the correct number of bytes out
			return reader.ReadBytes(size);
		}
	}

	/// <summary>
	/// Trims a packet if it is over sized then what it is advertised
	///	to be. This is good for when you get bytes from the buffer
	///	and don't want to read too many bytes out of it.
	/// </summary>
	/// <param name="data">the packet(s) to trim</param>
	/// <param name="length">how big the packet is</param>
	/// <returns>the new trimmed packet</returns>
	public static byte[] TrimPCK(byte[] data, int length)
	{
		// don't try and trim something that can't be trimmed
		if (data.Length == length)
			return data;
		
		// length must not exceed data.Length, or BlockCopy throws. A shorter length keeps only the
		// leading bytes.
		byte[] buffer = new byte[length];
		Buffer.BlockCopy(data, 0, buffer, 0, length);
		
		return buffer;
	}

	/// <summary>
	/// Gets all the remaining bytes from the packet(s) in the
	///	provided packet.
	/// </summary>
	/// <param name="data">the packet(s) to get the remaining bytes from</param>
	/// <param name="offset">the byte pos of the packet to start at</param>
	/// <returns>the data from the byte on had provided</returns>
	public static byte[] TailPCK(byte[] data, int offset)
	{
		// If offset equals data.Length, an empty array is returned. An offset greater than
		// data.Length produces a negative array size and throws.
		if (offset == data.Length)
			return new byte[0];
		
		byte[] buffer = new byte[data.Length - offset];
		Buffer.BlockCopy(data, offset, buffer, 0, buffer.Length);
		
		return buffer;
	}

	/// <summary>
	/// Merges to packets together in order to process larger packets.
	///	Make sure you merge in the order that you want the data. Because
	///	this function creates a new byte[], it is highly suggested that
	///	you make as few as possible.
	/// </summary>
	/// <param name="dataA">the first packet</param>
	/// <param name="dataB">the second packet</param>
	/// <returns>the merged data in a perfect order</returns>
	public static byte[] MergePCK(byte[] dataA, byte[] dataB)
	{
		// Neither input is changed. The result is always a new array, with dataA first and dataB
		// after it.
		byte[] combined = new byte[dataA.Length + dataB.Length];
		Buffer.BlockCopy(dataA, 0, combined, 0, dataA.Length);
		Buffer.BlockCopy(dataB, 0, combined, dataA.Length, dataB.Length);
		
		return combined;
	}
}
