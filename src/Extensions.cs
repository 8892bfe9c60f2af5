/*
 * Helper extensions: null and empty checks, where destroyed engine objects count as null;
 * invariant-culture number parsing that falls back to zero; a wrap-around list index; component
 * activation through the component's game object; and delegate calls that do nothing when no
 * handler is attached.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class StringExtension
{
    public static bool IsNullOrEmpty(this string s)
    {
        return string.IsNullOrEmpty(s);
    }

    // A destroyed engine object counts as null too.
    public static bool IsNull(this object o)
    {
        if (o is UnityEngine.Object)
            return (UnityEngine.Object)o == null;
        return o == null;
    }

    // Text that is not a whole number gives 0.
    public static int ToInt(this string s)
    {
        int v;
        return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
    }

    public static float ToFloat(this string s)
    {
        float v;
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
    }
}

public static class ObjectExtension
{
    public static T ConvertTo<T>(object o)
    {
        return (T)Convert.ChangeType(o, typeof(T), CultureInfo.InvariantCulture);
    }

    // The element at index modulo the count.
    public static T GetLoop<T>(this IList<T> list, int index)
    {
        int n = list.Count;
        // Adding n after the first modulo makes negative indices wrap. With 3 items, index -1
        // gives ((-1 % 3) + 3) % 3 = 2, the last item. An empty list makes the modulo divide by
        // zero.
        return list[((index % n) + n) % n];
    }

    public static void SetActive(this Component c, bool active)
    {
        c.gameObject.SetActive(active);
    }
}

public static class ActionExtension
{
    public static void Excute<T>(this Action<T> a, T arg)
    {
        if (a != null) a(arg);
    }

    public static void Excute<T1, T2>(this Action<T1, T2> a, T1 arg1, T2 arg2)
    {
        if (a != null) a(arg1, arg2);
    }
}
