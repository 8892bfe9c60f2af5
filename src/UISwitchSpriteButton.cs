/*
 * Two-state button that shows spriteOn or spriteOff on the Image of its target graphic and
 * remembers which. Awake starts it off and hooks clicks to OnButton. SetState and SetSprite both
 * set the sprite and curState.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UISwitchSpriteButton : MonoBehaviour
{
    private Button _Button;
    /// <summary>
    /// true on
    /// false off
    /// </summary>
    public Sprite spriteOn;
    public Sprite spriteOff;

    protected bool curState;

    void Awake()
    {
        _Button = this.GetComponent<Button>();
        _Button.onClick.AddListener(OnButton);
        SetState(false);
    }
    void OnDestroy()
    {
        _Button.onClick.RemoveAllListeners();
    }

    public void OnButton()
    {

    }

    public void SetSprite(bool isOn)
    {
        // The target graphic must have an Image component, because its sprite is set directly.
        if (isOn) _Button.targetGraphic.GetComponent<Image>().sprite = spriteOn;
        else      _Button.targetGraphic.GetComponent<Image>().sprite = spriteOff;

        curState = isOn;
    }

    public void SetState(bool isOn)
    {
        SetSprite(isOn);
        curState = isOn;
    }

    public bool GetStare()
    {
        return curState;
    }
}
