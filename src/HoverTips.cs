/*
 * Shows a localized tooltip near the mouse after a one-second delay. It uses one of three prebuilt
 * tooltip objects, chosen by the screen-resolution class read from AppMain at Awake. ShowTips
 * starts the delayed coroutine, and Hide cancels it and hides all three objects, so mViewObj must
 * hold at least three entries in 1K, 2K, 4K order. The tooltip stays transparent through its
 * CanvasGroup while its text is set and its width measured. It only becomes opaque once it has
 * been positioned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class HoverTips : MonoBehaviour
{

    public static HoverTips mInstance;
    public Canvas canvas;
    public Camera mUICamera;
    public List<GameObject> mViewObj;
    RectTransform canvasRect;
    CanvasGroup mGroup;
    Coroutine mCoroutine;
    /// <summary>
    /// Captured once in Awake, so a later change to AppMain's screen type does not switch which
    /// tooltip object is used.
    /// </summary>
    private AppMain.SCREENTYPE mCurrentScreenType;

    void Awake()
    {
        mInstance = this;
        canvasRect = canvas.GetComponent<RectTransform>();
        this.mGroup = gameObject.GetComponent<CanvasGroup>();
        mCurrentScreenType = MonoSingleton<AppMain>.Instance.mCurrentScreenType;
        // ShowViewUI followed by Hide leaves all three objects inactive with alpha 0 until the
        // first ShowTips.
        ShowViewUI();
        Hide();
    }

    /// <summary>
    /// Activates only the object matching mCurrentScreenType and always resets alpha to 0; an
    /// unmatched screen type leaves the objects' active states untouched.
    /// </summary>
    void ShowViewUI()
    {
        //显示对应尺寸的tip
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
        {
            mViewObj[0].SetActive(true);
            mViewObj[1].SetActive(false);
            mViewObj[2].SetActive(false);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
        {
            mViewObj[0].SetActive(false);
            mViewObj[1].SetActive(true);
            mViewObj[2].SetActive(false);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
        {
            mViewObj[0].SetActive(false);
            mViewObj[1].SetActive(false);
            mViewObj[2].SetActive(true);
        }
        mGroup.alpha = 0;
    }

    // Use this for initialization
    void Start()
    {

    }

    public void ShowTips(Vector3 pos, string localizedKey, bool isLeft)
    {
        // Only the latest coroutine is remembered, so Hide cancels the most recent request.
        mCoroutine = StartCoroutine(DelayShow(pos, localizedKey, isLeft));
    }

    IEnumerator DelayShow(Vector3 pos, string localizedKey, bool isLeft)
    {
        // Because of this delay, a Hide within one second cancels the tooltip before it ever
        // appears.
        yield return new WaitForSeconds(1f);
        ShowViewUI();
        // The pos argument is replaced by the mouse position at the end of the delay, so the tip
        // appears where the pointer is then.
        pos = Input.mousePosition;
        Vector2 localPos;
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
        {
            mViewObj[0].GetComponentInChildren<LocalizedText>().SetLocalizationName(localizedKey);
            // Waits to the end of the frame so the layout has resized the text for the new string
            // before its width is read.
            yield return new WaitForEndOfFrame();
            float offset = mViewObj[0].GetComponentInChildren<LocalizedText>().rectTransform.rect.width;
            if (isLeft)
            {
                // Left tips centre on x - width/2; right tips shift by 15 + width/2, e.g. width
                // 120 moves 75 pixels right; the drop below the pointer is 35, 50 or 65 pixels for
                // 1K, 2K and 4K.
                pos = new Vector3(pos.x - offset/2, pos.y - 35 - 0, pos.z);
            }
            else
            {
                float x = 15 + offset / 2;
                pos = new Vector3(pos.x + x, pos.y - 35 - 0, pos.z);
            }
            // If the screen point cannot be mapped into the canvas, the tooltip keeps its previous
            // anchored position but is still made visible.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, pos, mUICamera, out localPos))
            {
                mViewObj[0].gameObject.GetComponent<RectTransform>().anchoredPosition = localPos;
            }
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
        {
            mViewObj[1].GetComponentInChildren<LocalizedText>().SetLocalizationName(localizedKey);
            yield return new WaitForEndOfFrame();
            float offset = mViewObj[1].GetComponentInChildren<LocalizedText>().rectTransform.rect.width;
            if (isLeft)
            {
                pos = new Vector3(pos.x - offset / 2, pos.y - 50 - 0, pos.z);
            }
            else
            {
                float x = 15 + offset / 2;
                pos = new Vector3(pos.x + x, pos.y - 50 - 0, pos.z);
            }
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, pos, mUICamera, out localPos))
            {
                mViewObj[1].gameObject.GetComponent<RectTransform>().anchoredPosition = localPos;
            }
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
        {
            mViewObj[2].GetComponentInChildren<LocalizedText>().SetLocalizationName(localizedKey);
            yield return new WaitForEndOfFrame();
            float offset = mViewObj[2].GetComponentInChildren<LocalizedText>().rectTransform.rect.width;
            if (isLeft)
            {
                pos = new Vector3(pos.x - offset / 2, pos.y - 65 - 0, pos.z);
            }
            else
            {
                float x = 15 + offset / 2;
                pos = new Vector3(pos.x + x, pos.y - 65 - 0, pos.z);
            }
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, pos, mUICamera, out localPos))
            {
                mViewObj[2].gameObject.GetComponent<RectTransform>().anchoredPosition = localPos;
            }
        }
        // Reached after every branch; with an unmatched screen type no object was activated, so
        // nothing appears.
        mGroup.alpha = 1;
    }

    public void Hide()
    {
        if (mCoroutine != null)
        {
            StopCoroutine(mCoroutine);
            mCoroutine = null;
        }
        // Hiding is done by deactivation rather than alpha; ShowViewUI reactivates the matching
        // object on the next show.
        mViewObj[0].SetActive(false);
        mViewObj[1].SetActive(false);
        mViewObj[2].SetActive(false);
    }
}
