/*
 * Polls the device and screen orientation every CheckDelay seconds in a coroutine started from
 * Start, and raises the matching static event whenever either differs from the last value seen.
 * The component subscribes to both events itself and forwards each change as a broadcast message
 * through CoreFramework.Message. OnDestroy ends the loop by clearing isAlive and removes its
 * handlers.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 設備資訊轉換檢查
/// 例如縱轉橫... etc
/// </summary>
public class DeviceInfoChangeNotifier : MonoBehaviour
{
	public bool isAlive = true;
	/// <summary>
	/// 裝置方向改變通知
	/// </summary>
	public static event Action<DeviceOrientation> OnDeviceOrientationChange;

	/// <summary>
	/// 螢幕方向改變通知
	/// </summary>
	public static event Action<ScreenOrientation> OnScreenOrientationChange;

	//檢查更新延遲
	public static float CheckDelay = 0.5f;

	public Vector2 resolution;              // 解析度
	public DeviceOrientation deviceOrientation; // 裝置方向
	public ScreenOrientation screenOrientation; // 螢幕方向


	void Start()
	{
		// The events are static, so each live instance adds its own handler and a change is
		// broadcast once per subscribed instance.
		OnDeviceOrientationChange += SendDeviceOrientationMsg;
		OnScreenOrientationChange += SendScreenOrientationMsg;
		StartCoroutine(CheckForChange());
	}

	void SendDeviceOrientationMsg(DeviceOrientation deviceOrientation)
	{
		CoreFramework.Message.Send(new N_Broadcast_ChangeDeviceOrientation()
		{
			_Orientation = deviceOrientation
		});
	}

	void SendScreenOrientationMsg(ScreenOrientation screenOrientation)
	{
		CoreFramework.Message.Send(new N_Broadcast_ChangeScreenOrientation()
		{
			_Orientation = screenOrientation
		});
	}

	/// <summary>
	/// 檢查是否發生轉換
	/// </summary>
	/// <returns></returns>
	IEnumerator CheckForChange()
	{
		resolution = new Vector2(Screen.width, Screen.height);
		deviceOrientation = Input.deviceOrientation;

		// Checked once per pass, so clearing isAlive ends the loop at the next wake-up.
		while (isAlive)
		{
			// 裝置方向改變
			if (deviceOrientation != Input.deviceOrientation)
			{
				//更新變數
				deviceOrientation = Input.deviceOrientation;
				//根據條件是否激發事件
				OnDeviceOrientationChange.Excute(deviceOrientation);
			}

			// 螢幕方向改變
			if (screenOrientation != Screen.orientation)
			{
				screenOrientation = Screen.orientation;
				OnScreenOrientationChange.Excute(screenOrientation);
			}

			// WaitForSeconds uses scaled time, so polling pauses while Time.timeScale is 0;
			// CheckDelay is read on each pass, so changing it takes effect at the next wait.
			yield return new WaitForSeconds(CheckDelay);
		}
	}

	void OnDestroy()
	{
		isAlive = false;
		// The static events would otherwise keep referencing this destroyed component.
		OnDeviceOrientationChange -= SendDeviceOrientationMsg;
		OnScreenOrientationChange -= SendScreenOrientationMsg;
	}
}
