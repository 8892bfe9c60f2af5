using UnityEngine;

/// <summary>
/// Sends "OnSimpleFingerDown" and "OnSimpleFingerUp" to its GameObject when the first finger or the mouse
/// button goes down and up; the argument is the pointer position.
/// </summary>
public class PISimpleFingerRecognizer : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
            SendMessage("OnSimpleFingerDown", (Vector2)Input.mousePosition, SendMessageOptions.DontRequireReceiver);
        if (Input.GetMouseButtonUp(0))
            SendMessage("OnSimpleFingerUp", (Vector2)Input.mousePosition, SendMessageOptions.DontRequireReceiver);
    }
}
