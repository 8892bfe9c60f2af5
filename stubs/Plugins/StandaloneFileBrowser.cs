// Stand-in for UnityStandaloneFileBrowser (SFB): the open-file dialog, asked on the console host.
using System;
using UnityEngine;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        // Prints "file dialog: TITLE" and reads one path line; an empty line or the end of the input cancels (no paths).
        // The callback runs at once, on the calling thread.
        public static void OpenFilePanelAsync(string title, string directory, string extension, bool multiselect, Action<string[]> cb)
        {
            ConsoleHost.Out.WriteLine("file dialog: " + title);
            ConsoleHost.Out.Flush();
            string line = ConsoleHost.ReadLine();
            string path = line == null ? "" : line.Trim().Trim('"');
            if (cb != null) cb(path.Length == 0 ? new string[0] : new[] { path });
        }
    }
}
