/*
 * Styles the Image, Text and Button on its GameObject from config values looked up by the name of
 * the selected enum member. Awake calls Singleton<AppInfoConfig>.Instance.GetValueByKey with that
 * name and splits the value on '-' into fields. An Image without a Button takes a single color. A
 * Text takes color, size, font resource and outline color, in that order. A Button with an Image
 * takes image, highlighted, pressed and disabled colors. hexToColor turns each field into a Color,
 * and colorToHex converts the other way without alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

/// <summary>
/// Styles are applied only in Awake, so changing the enum fields later has no effect on this
/// object.
/// </summary>
public class TemplateColorFont : MonoBehaviour
{
    //通用颜色,0x008cff-0xfff10-0x33000000-0xffae0022
    public enum ETemplateColor 
    {
        ETC_NONE ,
        ETC_BACKGROUND_COLOR  ,      //背景颜色
        ETC_BUTTOM_COLOR ,           //按键颜色
        ETC_DOWN_COLOR  ,            //底部标签图标
        ETC_LINE_COLOR   ,           //分割阴影色
        ETC_NAVBAR_COLOR ,            //导航条背景
        ETC_ITEM_COLOR   ,            //网格Item颜色
        ETC_PHORVI_COLOR ,            //图片视频按钮颜色
        ECT_VIDEO_LINE_COLOR ,       //视频分割线
        ETC_SECONDEITEM_COLOR ,       //最近删除文件Item
        ECT_FIRSTITEM_COLOR ,        //环视红点
        ECT_BUTTONSECOND_COLOR ,     //环视弹框按键
        ECT_NAVBARTIME_COLOR ,       //导航条时间
        ECT_BUTTON_COLOR ,
    };
    //通用字体,0xffffffff-16-arial.ttf-0xfff000ff
    public enum EFontTemplate
    {
        EFT_NONE = 0,
        EFT_TITLE = 1,        //标题
        EFT_COMMON = 2,        //正文
        EFT_SMALL = 3,        //小标题
        EFT_TITLETIME = 4,        //型号加时间
        EFT_MINIMUM = 5,        //行车录像矩阵按钮
        EFT_VERSION = 6,        //版本号
        EFT_COUNTER = 7,        //分割线
        EFT_USBCHOSESELECT = 8,        //修改文件名称
        EFT_MODETEXT = 9,        //前后摄像头
        EFT_COMMON_DARK =10,
        EFT_SMALL_DARK = 11,
    };

    Image _Image;
    Text _Text;
    Button _Button;
    public ETemplateColor _CurrentColorType;
    public EFontTemplate _CurrentFontType;
    void Awake()
    {
        _Image = gameObject.GetComponent<Image>();
        _Text = gameObject.GetComponent<Text>();
        _Button = gameObject.GetComponent<Button>();

        // Buttons are skipped here because their Image color is set together with the button
        // states below.
        if (_Image && _Button == null )
        {
            string typeStr = _CurrentColorType.ToString();
            Color currenhtColor = hexToColor(Singleton<AppInfoConfig>.Instance.GetValueByKey(typeStr));
            _Image.color = currenhtColor;
        }
        // EFT_NONE still sets a font: the built-in Arial, plus a fixed outline color when an
        // Outline is present.
        if (_CurrentFontType == EFontTemplate.EFT_NONE && _Text)
        {
            _Text.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
            Outline o = _Text.GetComponent<Outline>();
            if (o != null) o.effectColor = hexToColor("0xffffffff");
        }
        else if (_Text)
        {
            string typeStr = _CurrentFontType.ToString();
            string[] fontInfo = Singleton<AppInfoConfig>.Instance.GetValueByKey(typeStr).Split('-');
            // Split always returns at least one element, so the color field is applied even for a
            // value with no '-'.
            if (fontInfo.Length > 0)
            {
                //-colorhex
                Color currenhtColor = hexToColor(fontInfo[0]);
                _Text.color = currenhtColor;

            }
            // The size must be a decimal integer; otherwise Convert.ToInt32 throws and the rest of
            // Awake is skipped, since only hexToColor catches errors.
            if (fontInfo.Length > 1)
            {
                //-fontsize
                int fontSize = Convert.ToInt32(fontInfo[1]);
                _Text.fontSize = fontSize;
            }
            // Resources.Load takes a path under a Resources folder; a font not found there falls
            // back to the built-in Arial.
            if (fontInfo.Length > 2)
            {
                //-font
                Font font = Resources.Load<Font>(Convert.ToString(fontInfo[2]));
                if (font != null)
                {
                    _Text.font = font;
                }
                else _Text.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
            }
            if (fontInfo.Length > 3)
            {
                Outline o = _Text.GetComponent<Outline>();
                if (o != null) o.effectColor = hexToColor(fontInfo[3]);
            }
        }
        if(_Button && _Image)
        {
            ColorBlock CB = _Button.colors;
            string typeStr = _CurrentColorType.ToString();
            string typeResult = Singleton<AppInfoConfig>.Instance.GetValueByKey(typeStr);
            hexToColor(typeResult);
            string[] colorInfo = typeResult.Split('-');
            if (colorInfo.Length > 0)
            {
                //-colorhex
                Color currenhtColor = hexToColor(colorInfo[0]);
                _Image.color = currenhtColor;
                // A white normal tint leaves the image color set above unchanged in the normal
                // state, because the button multiplies its tint into the target graphic.
                CB.normalColor = Color.white;
            }
            if (colorInfo.Length > 1)
            {
                CB.highlightedColor = hexToColor(colorInfo[1]);
            }
            if (colorInfo.Length > 2)
            {
                CB.pressedColor = hexToColor(colorInfo[2]);
            }
            if (colorInfo.Length > 3)
            {
                CB.disabledColor = hexToColor(colorInfo[3]);
            }
            _Button.colors = CB;
        }
    }


    /// <summary>
    /// Writes uppercase RRGGBB with no prefix and no alpha; e.g. (51, 102, 153) gives "336699".
    /// </summary>
    public static string colorToHex(Color32 color)
    {
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }

    /// <summary>
    /// Accepts RRGGBBAA with an optional "0x" or "#", removing every occurrence of those before
    /// trimming. Any other length returns black, and a non-hex pair that makes byte.Parse throw is
    /// logged and also returns black.
    /// </summary>
    public static Color hexToColor(string hex)
    {
        try
        {
            hex = hex.Replace("0x", "");//in case the string is formatted 0xFFFFFF
            hex = hex.Replace("#", "");//in case the string is formatted #FFFFFF
            hex = hex.Trim();
            if (hex.Length != 8)// 判断字符串长度为8
            {
                return Color.black;
            }
            // E.g. "#336699CC" parses to r 51, g 102, b 153 and a 204, which the Color32-to-Color
            // conversion divides by 255.
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);//截取字符串参数进制转换每两位为一个单位
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            byte a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            }
            return new Color32(r, g, b, a);// 返回结果
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            return Color.black;
        }
    }
}
