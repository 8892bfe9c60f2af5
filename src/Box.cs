using System.IO;
using System.Text;

/// <summary>
/// An MP4 (ISO-BMFF) box header: a big-endian 32-bit size and a 4-character type, followed by a
/// 64-bit largesize when size is 1. Size 0 means the box runs to the end of the file.
/// </summary>
public class Box
{
	public ulong Size;
	public string Type = "";
	public int headerLength;

	private long mOffset;
	private string mParentPath = "";

	public void SetParentPath(string path)
	{
		mParentPath = path ?? "";
	}

	public string GetPath()
	{
		return mParentPath + "/" + Type;
	}

	/// <summary>
	/// Reads the box header at the current position. Type is the 4 bytes decoded as ASCII, so a
	/// non-ASCII byte such as 0xA9 ('©') becomes '?' ("©mak" gives "?mak").
	/// </summary>
	public void ReadHeader(BinaryReader br)
	{
		mOffset = br.BaseStream.Position;
		Size = ReadUInt32BE(br);
		Type = Encoding.ASCII.GetString(ReadExactly(br, 4));
		headerLength = 8;
		if (Size == 1)
		{
			Size = ReadUInt64BE(br);
			headerLength += 8;
		}
		else if (Size == 0)
		{
			Size = (ulong)(br.BaseStream.Length - mOffset);
		}
		if (Type == "uuid")
		{
			ReadExactly(br, 16);
			headerLength += 16;
		}
	}

	/// <summary>Skips the box body, leaving the stream at the next sibling box.</summary>
	public virtual void ReadContent(BinaryReader br)
	{
		ulong header = (ulong)headerLength;
		if (Size <= header)
			return;
		Stream s = br.BaseStream;
		long end = s.Length;
		if (Size - header < (ulong)(end - s.Position))
			end = s.Position + (long)(Size - header);
		s.Position = end;
	}

	public void Copy(Box box)
	{
		Size = box.Size;
		Type = box.Type;
		headerLength = box.headerLength;
		mOffset = box.mOffset;
		mParentPath = box.mParentPath;
	}

	/// <summary>Reads count bytes as UTF-8 text, dropping trailing NULs.</summary>
	protected string GetString(BinaryReader br, int count)
	{
		if (count <= 0)
			return "";
		byte[] bytes = br.ReadBytes(count);
		return Encoding.UTF8.GetString(bytes).TrimEnd('\0');
	}

	protected static byte[] ReadExactly(BinaryReader br, int count)
	{
		byte[] bytes = br.ReadBytes(count);
		if (bytes.Length != count)
			throw new EndOfStreamException();
		return bytes;
	}

	protected static uint ReadUInt32BE(BinaryReader br)
	{
		byte[] b = ReadExactly(br, 4);
		return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
	}

	protected static ulong ReadUInt64BE(BinaryReader br)
	{
		ulong hi = ReadUInt32BE(br);
		return hi << 32 | ReadUInt32BE(br);
	}

	public override string ToString()
	{
		return GetPath() + " offset: " + mOffset + " size: " + Size + " header: " + headerLength + "\n";
	}
}

/// <summary>A box whose header is followed by a 1-byte version and 24-bit flags.</summary>
public class FullBox : Box
{
	public byte Version;
	public uint Flags;

	public void ReadFullHeader(BinaryReader br)
	{
		byte[] b = ReadExactly(br, 4);
		Version = b[0];
		Flags = (uint)(b[1] << 16 | b[2] << 8 | b[3]);
		headerLength += 4;
	}

	public override string ToString()
	{
		return base.ToString() + "  version: " + Version + " flags: " + Flags + "\n";
	}
}
