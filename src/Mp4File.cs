using System.IO;

/// <summary>
/// Opens an MP4 file, walks its top-level boxes and reads moov/udta (maker, model, firmware/SN).
/// </summary>
public class Mp4File
{
	public UdtaBox Udta;// moov/udta, null when absent

	public void Open(string path)
	{
		Udta = null;
		using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		using (BinaryReader br = new BinaryReader(fs))
		{
			try
			{
				while (fs.Length - fs.Position >= 8)
				{
					long start = fs.Position;
					Box box = new Box();
					box.SetParentPath("");
					box.ReadHeader(br);
					if (box.Size < (ulong)box.headerLength)
						break;// malformed size: stop rather than loop
					if (box.Type == "moov")
						ReadMoov(br, box);
					else
						box.ReadContent(br);
					fs.Position = NextPosition(fs, start, box.Size);
				}
			}
			catch (EndOfStreamException)
			{
				// truncated file (e.g. still being recorded): keep what was read
			}
		}
	}

	// Walks moov's children and parses udta with UdtaBox; the others are skipped.
	void ReadMoov(BinaryReader br, Box moov)
	{
		Stream fs = br.BaseStream;
		long end = NextPosition(fs, fs.Position - moov.headerLength, moov.Size);
		while (end - fs.Position >= 8)
		{
			long start = fs.Position;
			Box box = new Box();
			box.SetParentPath(moov.GetPath());
			box.ReadHeader(br);
			if (box.Size < (ulong)box.headerLength)
				break;
			if (box.Type == "udta" && Udta == null)
			{
				Udta = new UdtaBox();
				Udta.Copy(box);
				Udta.ReadContent(br);
			}
			else
			{
				box.ReadContent(br);
			}
			fs.Position = NextPosition(fs, start, box.Size);
		}
	}

	static long NextPosition(Stream fs, long start, ulong size)
	{
		ulong left = (ulong)(fs.Length - start);
		return size < left ? start + (long)size : fs.Length;
	}
}
