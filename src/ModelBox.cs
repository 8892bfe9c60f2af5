/*
 * Reads a full box's string payload into value and lists it after the base box text.
 */
using System;
using System.IO;
using System.Text;

public class ModelBox : FullBox
{
	public string value;
	public override void ReadContent(BinaryReader br)
	{
		value = GetString(br, ContentLength(br));
	}

	private int ContentLength(BinaryReader br)
	{
		ulong header = (ulong)headerLength;
		// The remaining length after the header is used, floored at 0. For example, Size 16 with a
		// 12-byte header gives 4.
		ulong length = Size > header ? Size - header : 0;
		if (br.BaseStream.CanSeek)
			length = Math.Min(length, (ulong)Math.Max(0L, br.BaseStream.Length - br.BaseStream.Position));
		// It is then cut to the bytes left in a seekable stream and to the int range.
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
