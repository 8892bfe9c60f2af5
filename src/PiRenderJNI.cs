/*
 * Declares the P/Invoke entry points of the native PIRenderSDK library: starting, initialising and
 * stopping a renderer, feeding it scroll, fling, scale and double-tap gestures, getting and
 * setting a preview mode, and passing frame data to draw.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class PiRenderJNI
{
	public const string dllName = "PIRenderSDK";

	/**
	 * 不以main函数为入口，以接口形式提供PiRender.so给应用层调用。
	 * 整理后的代码尽量保持比较少的耦合，一遍将来复用。
	 */

	[DllImport (dllName)]
    public static extern int PiRenderStart(System.IntPtr hWnd);

    [DllImport (dllName)]
	public static extern void DrawStop();

    [DllImport (dllName)]
	public static extern void OnScroll(float x, float y);
	
    [DllImport (dllName)]
	public static extern void OnDoubleTap();
	
    [DllImport (dllName)]
	public static extern void OnFling(float x, float y, int fps);
	
    [DllImport (dllName)]
	public static extern void OnScale(float f, int TouchMode);

    [DllImport (dllName)]
	public  static extern int GetPreviewMode();

	[DllImport (dllName)]
	public  static extern void SetPreviewMode(int PreviewMode, float PreviewAngle);

	/// <summary>
	/// The frame passes as a raw pointer with only its width and height, so its length and layout
	/// must be what the native side expects for that size.
	/// </summary>
	[DllImport (dllName)]
	public static extern void updateFrameData(System.IntPtr FrameData, int width, int height);

	[DllImport (dllName)]
	public static extern void PiRenderdraw();

	[DllImport (dllName)]
	public static extern int PiRenderInit(System.IntPtr hWnd);


	//-------Unity5------------------------------------------------
	[DllImport (dllName)]
	public static extern System.IntPtr flx_get_render_event_func();

	[DllImport (dllName)]
	public static extern void flx_updateFrameData(int eventId, System.IntPtr FrameData, int width, int height);

	[DllImport (dllName)]
	public static extern void flx_SetTextureID(System.IntPtr TextureID, int width, int height);
}
