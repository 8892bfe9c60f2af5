/*
 * Fetches images by URL on demand and caches them as downsampled textures. GetTextureFormName
 * returns a cached texture, or queues the URL and returns null, so callers poll until the texture
 * appears. A coroutine started in Awake takes the queue head, downloads it with WWW, decodes BMP
 * data into a mipmapped texture, keeps a smaller mip level, and adds it to a cache of at most 50
 * entries, evicting the oldest first. The queue and the cache are static and shared by every
 * instance.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

// 图片下载器，用于解析bmp图片
public class ThumbDownloader : MonoBehaviour
{
	public struct Downloader
	{
		public byte[] bytes;
		public string url;
	}

	static ThumbDownloader mInstance;

	//已经下载好的Texture映射列表 String对应的URL地址
	static Dictionary<string, Texture2D> mNameToTexture = new Dictionary<string, Texture2D>();

	//下载队列
	static List<string> mDownloadList = new List<string>();

	static List<Downloader> mDownloader = new List<Downloader>();

	//缓存的加入顺序，超过50个时先淘汰最早加入的
	static Queue<string> mCacheOrder = new Queue<string>();

	// 解析图片的线程，似乎可以直接用yield协程实现
	static Thread mDownloadThread = new Thread(() =>
	{
		while (true)
		{
			if (mDownloader.Count > 0)
			{
				Downloader downloader = mDownloader[0];
				mDownloader.RemoveAt(0);

				byte[] bytes = downloader.bytes;

				Texture2D tex2d = null;

				if (bytes.Length > 54 && bytes[0] == 'B' && bytes[1] == 'M')
				{
					byte[] rawData = new byte[bytes.Length - 54];
					Array.Copy(bytes, 54, rawData, 0, rawData.Length);
					UInt32 width = BitConverter.ToUInt32(bytes, 0x12);
					UInt32 height = BitConverter.ToUInt32(bytes, 0x16);
					tex2d = new Texture2D((int)width, (int)height, TextureFormat.RGB24, false);
					tex2d.LoadRawTextureData(rawData);
					Color32[] pixels = tex2d.GetPixels32();
					tex2d.Resize((int)width, (int)height, TextureFormat.RGB24, true);
					tex2d.SetPixels32(pixels);
					tex2d.Apply(true);
				}
				else
				{
					tex2d = new Texture2D(2, 2, TextureFormat.RGB24, false);
					tex2d.LoadImage(bytes);
				}

				if (tex2d != null)
				{
					int count = tex2d.mipmapCount - 7;
					if (count > 0)
					{
						int size_w = Mathf.Max(1, tex2d.width >> count);
						int size_h = Mathf.Max(1, tex2d.height >> count);
						Texture2D tex2dMipmaps = new Texture2D(size_w, size_h, TextureFormat.RGB24, false);
						tex2dMipmaps.SetPixels32(tex2d.GetPixels32(count));
						tex2dMipmaps.Apply(false, true);
						UnityEngine.Object.Destroy(tex2d);
						tex2d = tex2dMipmaps;
					}
					mNameToTexture.Add(downloader.url, tex2d);

					if (mNameToTexture.Count > 50)
					{
						var enumerator = mNameToTexture.GetEnumerator();
						enumerator.MoveNext();
						var entry = enumerator.Current;
						UnityEngine.Object.Destroy(entry.Value);
						mNameToTexture.Remove(entry.Key);
					}
				}
			}

			if (mDownloader.Count == 0)
			{
				Thread.Sleep(50);
			}
		}
	});


	static public ThumbDownloader getInstance()
	{
		return mInstance;
	}

	void Awake()
	{
		mInstance = this;
		StartCoroutine(StartDownload());
	}

	public Texture2D GetTextureFormName(string url)
	{
		Texture2D tex = null;
		if (mNameToTexture.TryGetValue(url, out tex))
		{
			return tex;
		}

		// Repeat requests are dropped while the URL is still queued or downloading, because the
		// coroutine removes it from the list only after it finishes.
		if (mDownloadList.Contains(url) == false)
		{
			mDownloadList.Add(url);
		}

		return null;
	}

	//处理队列，解析图片的主线程
	static IEnumerator StartDownload()
	{
		while (true)
		{
			if (mDownloadList.Count > 0)
			{
				string url = mDownloadList[0];
				using (WWW www = new WWW(url))
				{
					yield return www;
					if (String.IsNullOrEmpty(www.error))
					{
						byte[] bytes = www.bytes;

						Texture2D tex2d = null;

						// Data counts as BMP when it starts with 'BM' and is longer than the
						// 54-byte header. Width and height are read from header offsets 0x12 and
						// 0x16, and pixel rows start at byte 54. Any other data leaves tex2d null,
						// so nothing is cached and a later request queues the URL again.
						if (bytes.Length > 54 && bytes[0] == 'B' && bytes[1] == 'M')
						{
							UInt32 width = BitConverter.ToUInt32(bytes, 0x12);
							UInt32 height = BitConverter.ToUInt32(bytes, 0x16);
							// BMP每行补齐到4字节，像素按BGR存放：逐行拷贝去掉补齐，再换成RGB
							int rowSize = (int)width * 3, stride = (rowSize + 3) & ~3;
							// Example: a width of 10 gives rowSize 30 and stride 32, so 2 padding
							// bytes are skipped after each source row.
							byte[] rawData = new byte[rowSize * height];
							for (int y = 0; y < height; y++)
							{
								Array.Copy(bytes, 54 + y * stride, rawData, y * rowSize, rowSize);
							}
							for (int i = 0; i < rawData.Length; i += 3)
							{
								byte b = rawData[i]; rawData[i] = rawData[i + 2]; rawData[i + 2] = b;
							}
							tex2d = new Texture2D((int)width, (int)height, TextureFormat.RGB24, false);
							tex2d.LoadRawTextureData(rawData);
							Color32[] pixels = tex2d.GetPixels32();
							// The texture is created without mipmaps. Resizing with mipmaps on
							// reallocates it, so the pixels are read out first, written back, and
							// Apply(true) builds the mip chain.
							tex2d.Resize((int)width, (int)height, TextureFormat.RGB24, true);
							tex2d.SetPixels32(pixels);
							tex2d.Apply(true);
						}

						if (tex2d != null)
						{
							// Keeps a lower mip level. A 1024x1024 texture has 11 levels, so count
							// is 4 and a 64x64 copy is kept; textures with 7 or fewer levels stay
							// as they are.
							int count = tex2d.mipmapCount - 7;
							if (count > 0)
							{
								int size_w = Mathf.Max(1, tex2d.width >> count);
								int size_h = Mathf.Max(1, tex2d.height >> count);
								Texture2D tex2dMipmaps = new Texture2D(size_w, size_h, TextureFormat.RGB24, false);
								tex2dMipmaps.SetPixels32(tex2d.GetPixels32(count));
								tex2dMipmaps.Apply(false, true);
								UnityEngine.Object.Destroy(tex2d);
								tex2d = tex2dMipmaps;
							}
							mNameToTexture.Add(url, tex2d);
							mCacheOrder.Enqueue(url);

							// mCacheOrder follows insertion order, so the 51st add destroys and
							// evicts the oldest texture.
							if (mNameToTexture.Count > 50)
							{
								string oldest = mCacheOrder.Dequeue();
								UnityEngine.Object.Destroy(mNameToTexture[oldest]);
								mNameToTexture.Remove(oldest);
							}
						}
					}
					else
					{
						Debug.LogError("Download error : " + www.error);
					}
				}
				//下载结束才移出队列，下载中再次请求同一URL不会重复入队
				mDownloadList.RemoveAt(0);
			}

			if (mDownloadList.Count == 0)
			{
				yield return new WaitForSeconds(0.05f);
			}
		}
	}
};
