/*
 * Binds text queries on the native SpatialMedia library and turns two of them into display
 * strings. Each pointer-returning import takes a file path marshalled as an ANSI string and yields
 * an ANSI string pointer, which callers read with Marshal.PtrToStringAnsi. GetAutoLevel and
 * GetStitchFocus do this for the rotation-vector and stitch-distance queries.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Text;
using System.Runtime.InteropServices;
using HardwareInterface;

public class PiFileInfo: MonoBehaviour{
    /// <summary>
    /// Every import below resolves against this one native library name.
    /// </summary>
    const string dllName = "SpatialMedia";

    [DllImport(dllName)]
    public static extern System.IntPtr getHeading([MarshalAs(UnmanagedType.LPStr)]string inFileChars);
    [DllImport(dllName)]
    public static extern System.IntPtr getPiStitchParam([MarshalAs(UnmanagedType.LPStr)]string inFileChars);
    [DllImport(dllName)]
    public static extern System.IntPtr getDeviceSN([MarshalAs(UnmanagedType.LPStr)]string inFileChars);
    [DllImport(dllName)]
    public static extern System.IntPtr getStitchDistance([MarshalAs(UnmanagedType.LPStr)]string inFileChars);
    [DllImport(dllName)]
    public static extern System.IntPtr getRotationVector([MarshalAs(UnmanagedType.LPStr)]string inFileChars);
    [DllImport(dllName)]
    public static extern System.IntPtr getVerticalVector([MarshalAs(UnmanagedType.LPStr)]string inFileChars);
    [DllImport(dllName)]
    public static extern bool getUseOpticalFlow(string inFileChars);
    [DllImport(dllName)]
    public static extern long getFirstFrameUsUTC(string inFileChars);
    [DllImport(dllName)]
    public static extern bool isGoogleStreetViewVideo(string inFileChars);


    void Start()
    {
    }

    /// <summary>
    /// Reformats comma-separated numbers to four dot decimals, so "0.1,2" becomes "0.1000,2.0000". It
    /// returns null when the native string is empty, and Convert.ToSingle throws on a non-numeric
    /// part.
    /// </summary>
    public static string GetAutoLevel(string path)
    {
        StringBuilder builder = new StringBuilder();
        // A zero pointer converts to null, so a missing vector takes the same path as an empty
        // one.
        string displayStr = Marshal.PtrToStringAnsi(getRotationVector(path));
        if (!StringExtension.IsNullOrEmpty(displayStr))
        {
            string[] strs = displayStr.Split(',');
            for (int i = 0; i < strs.Length; i++)
            {
                strs[i] = Convert.ToSingle(strs[i], CultureInfo.InvariantCulture).ToString("f4", CultureInfo.InvariantCulture);
                // Only the first part is appended without a leading comma, so the output has one
                // comma between each pair of parts and none at either end.
                if (i > 0)
                {
                    builder.Append("," + strs[i]);
                }
                else
                {
                    builder.Append(strs[i]);
                }
            }
            return builder.ToString();
        }
        return null;
    }

    public static string GetStitchFocus(string path)
    {
        // Keeps only the text before the first semicolon. For example, "1.5;2.0" gives "1.5", and
        // text with no semicolon is returned whole.
        string displayStr = Marshal.PtrToStringAnsi(getStitchDistance(path));
        if (!StringExtension.IsNullOrEmpty(displayStr))
        {
            string[] strs = displayStr.Split(';');
            return strs[0];
        }
        return null;
    }
}
