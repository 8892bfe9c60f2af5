using CoreFramework;
using UnityEngine;

/// <summary>
/// Holds the pages (its child views) and shows one at a time; the overlay views live elsewhere and stay as they are.
/// </summary>
public class PIMainNavView : UIView
{
    // The other pages are hidden before T shows, so their OnDisable runs first.
    public void ShowOneView<T>() where T : UIView
    {
        UIView shown = null;
        foreach (UIView page in GetComponentsInChildren<UIView>(true))
        {
            if (page.transform.parent != transform)
                continue;
            if (page is T)
                shown = page;
            else
                page.Hide();
        }
        if (shown != null)
            shown.Show();
    }
}
