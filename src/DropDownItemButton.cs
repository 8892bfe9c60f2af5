/*
 * Turns a clicked drop-down entry into a value choice: a click passes the entry's stored _Value to
 * its DropDownControl and then closes that control. SetText and SetImage fill in the entry's label
 * and icon.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class DropDownItemButton : MonoBehaviour
{
    public DropDownControl _Parent;
    public Button _Button;
    public Image _Image;
    public LocalizedText _Text;
    public int _Value;

    /// <summary>
    /// Any reference left empty in the inspector is looked up on this object and its children, and
    /// the text and image lookups include inactive children.
    /// </summary>
    protected void Awake()
    {
        if (_Button == null)
        {
            _Button = GetComponentInChildren<Button>();
        }

        if (_Text == null)
        {
            _Text = GetComponentInChildren<LocalizedText>(true);
        }

        if(_Image == null)
        {
            _Image = GetComponentInChildren<Image>(true);
        }
    }

    protected void OnEnable()
    {
        _Button.onClick.AddListener(OnClick);
    }

    protected void OnDisable()
    {
        _Button.onClick.RemoveListener(OnClick);
    }
    
    void OnClick()
    {
        _Parent.SetValue(_Value);
        _Parent.Close();
    }

    public void SetText(string localizationName)
    {
        _Text.SetLocalizationName(localizationName);
    }

    public void SetImage(Sprite sprite)
    {
        _Image.sprite = sprite;
    }


}
