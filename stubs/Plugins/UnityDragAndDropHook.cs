// Stand-in for B83.Win32's UnityDragAndDropHook (Windows file drops on the player window): fed by the console host's `drop` command.
using System;
using UnityEngine;

namespace B83.Win32
{
    // A drop position in window client coordinates (y down), as the host gives it.
    public struct POINT
    {
        public int x, y;
        public POINT(int aX, int aY) { x = aX; y = aY; }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    // One call per dropped file.
    public delegate void DroppedFileEvent(string aPathName, POINT aDropPoint);

    public class UnityDragAndDropHook
    {
        bool m_Installed;
        public event DroppedFileEvent OnDroppedFiles;

        public void InstallHook()
        {
            if (m_Installed) return;
            m_Installed = true;
            ConsoleHost.FileDropped += OnHostDrop;
        }

        public void UninstallHook()
        {
            if (!m_Installed) return;
            m_Installed = false;
            ConsoleHost.FileDropped -= OnHostDrop;
        }

        void OnHostDrop(string path, int x, int y)
        {
            if (OnDroppedFiles != null) OnDroppedFiles(path, new POINT(x, y));
        }
    }
}
