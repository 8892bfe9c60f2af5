using UnityEngine;

/// <summary>
/// The window tools: full screen on and off, and moving the borderless window with the mouse.
/// </summary>
public class WindowsToolMgr : MonoSingleton<WindowsToolMgr>
{
    // The window's top-left corner on the desktop, in pixels, y down.
    public Vector2 mWindowPosition = Vector2.zero;

    private Vector3 mLastMouse;
    private int mLastDragFrame = -10;

    public void FullScreen()
    {
        Screen.fullScreen = !Screen.fullScreen;
    }

    // Called every frame while the drag area is held: the window follows the mouse's movement.
    public void Drag()
    {
        if (Time.frameCount - mLastDragFrame > 1)
            mLastMouse = Input.mousePosition;
        mLastDragFrame = Time.frameCount;
        Vector3 delta = Input.mousePosition - mLastMouse;
        mWindowPosition += new Vector2(delta.x, -delta.y);
        mLastMouse = Input.mousePosition;
    }
}
