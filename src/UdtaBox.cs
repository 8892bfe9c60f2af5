/*
 * Walks a container's child boxes, moving forward by each child's Size until the container's Size
 * is reached.
 */
using System.Collections.Generic;
using System.IO;

public class UdtaBox : Box
{
	public List<Box> Boxs = new List<Box>();
	public MakeBox mak = new MakeBox();//手机厂商
	public ModelBox mod = new ModelBox();//手机型号
	public FirmwareBox firm = new FirmwareBox();//固件版本和sn

	public override void ReadContent(BinaryReader br)
	{
		for (ulong i = (ulong)headerLength; i < Size;)
		{
			Box box = new Box();
			box.SetParentPath(GetPath());
			box.ReadHeader(br);
			// Children of type mak, mod and FIRM fill the typed fields, and any other child is
			// read generically and kept in Boxs.
			switch (box.Type)
			{
				case "?mak":
					mak.Copy(box);
					// Only mak and mod read the full-box header before their content. FIRM goes
					// straight to its content.
					mak.ReadFullHeader(br);
					mak.ReadContent(br);
					break;
				case "?mod":
					mod.Copy(box);
					mod.ReadFullHeader(br);
					mod.ReadContent(br);
					break;
				case "FIRM":
					firm.Copy(box);
					firm.ReadContent(br);
					break;
				default:
					box.ReadContent(br);
					Boxs.Add(box);
					break;
			}
			i += box.Size;
		}
	}
}
