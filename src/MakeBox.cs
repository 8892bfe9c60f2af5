/*
 * Reads a full box holding one string into value and prints it after the base description, under a
 * "mak" label.
 */
using System;
using System.IO;
using System.Text;

public class MakeBox : FullBox
{
	public string value;
	public override void ReadContent(BinaryReader br)
	{
		value = GetString(br, ContentLength(br));
	}

	private int ContentLength(BinaryReader br)
	{
		ulong header = (ulong)headerLength;
		// The payload length is Size less headerLength, or 0 if the header covers the box. For
		// example, Size 30 with a 12-byte header reads 18 bytes.
		ulong length = Size > header ? Size - header : 0;
		if (br.BaseStream.CanSeek)
			length = Math.Min(length, (ulong)Math.Max(0L, br.BaseStream.Length - br.BaseStream.Position));
		// The length is capped by the remaining stream bytes when seeking is possible, and by
		// int.MaxValue.
		return (int)Math.Min(length, (ulong)int.MaxValue);
	}

	public override string ToString()
	{
		StringBuilder builder = new StringBuilder();
		builder.Append( base.ToString());
		builder.AppendLine("  mak value: " + value);
		return builder.ToString();
	}
}
