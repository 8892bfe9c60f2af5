/*
 * Reads a full box whose payload is a single string into value, and appends that string to the
 * base ToString text.
 */
using System;
using System.IO;
using System.Text;

public class FirmwareBox : FullBox
{
	public string value;
	public override void ReadContent(BinaryReader br)
	{
		value = GetString(br, ContentLength(br));
	}

	private int ContentLength(BinaryReader br)
	{
		ulong header = (ulong)headerLength;
		// The payload is Size minus headerLength, or 0 when Size is not larger. For example, Size
		// 20 with a 12-byte header gives 8.
		ulong length = Size > header ? Size - header : 0;
		if (br.BaseStream.CanSeek)
			length = Math.Min(length, (ulong)Math.Max(0L, br.BaseStream.Length - br.BaseStream.Position));
		// The read is limited to the bytes left on a seekable stream and to int.MaxValue.
		return (int)Math.Min(length, (ulong)int.MaxValue);
	}

	public override string ToString()
	{
		var builder = new StringBuilder();
		builder.Append( base.ToString());
		builder.AppendLine("value: " + value);
		return builder.ToString();
	}
}
