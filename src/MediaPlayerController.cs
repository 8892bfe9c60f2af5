/*
 * Keeps a name-sorted list of the photo or video files in one directory, plus the index of the
 * file being played, and steps backwards or forwards through it. InitPlayPhotoList or
 * InitPlayVideoList must run first to fill _Files and locate the current file. Those methods and
 * Play refresh mExistPreFile and mExistNextFile, so callers can tell whether a neighbour exists.
 * PlayCurrent hands the chosen file's location to PiPlayerService to play.
 */
using HardwareInterface;
using HardwareInterface.PIPlayer;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MediaPlayerController : CoreFramework.Controller
{

    /// <summary>
    /// Null until one of the Init methods runs; GetIndex reads its Count, so PlayPre and PlayNext
    /// need an Init call first.
    /// </summary>
    List<RawFile> _Files;
    [HideInInspector]
    public bool mExistPreFile = true;
    [HideInInspector]
    public bool mExistNextFile = true;
    [HideInInspector]
    public int _CurrentIndex;

    public RawFile _CurFile
    {
        get
        {
            // Any index outside the list, including a negative one, yields null instead of
            // throwing.
            if (_Files != null && _CurrentIndex >= 0 && _CurrentIndex < _Files.Count)
            {
                return _Files[_CurrentIndex];
            }
            return null;
        }
    }

    public void InitPlayPhotoList(string directoryPath, string currentFilePath)
    {
        _Files = null;
        _Files = MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService().LoadDirectoryPhotoFiles(directoryPath);
        if (_Files.Count > 0)
        {
            // string.CompareTo compares by the current culture's rules, so the order follows that
            // culture rather than raw character codes.
            _Files.Sort(delegate (RawFile x, RawFile y)
            {
                return x.getName().CompareTo(y.getName());
            });
        }

        // A probe file built from the bare name and full path, which GetFileIndexInList matches
        // against the sorted list.
        RawFile _findFile = new RawFile(HardwareInterfaceManager.getFileNameFromAllPath(currentFilePath));
        _findFile.setLocation(currentFilePath);
        _CurrentIndex = MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService().GetFileIndexInList(_Files, _findFile);
        InitPreOrNextValue();
        Debug.Log("_Files count" + _Files.Count + "   _CurrentIndex:" + _CurrentIndex);
    }

    public void InitPlayVideoList(string directoryPath, string currentFilePath)
    {
        _Files = null;
        _Files = MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService().LoadDirectoryVideoFiles(directoryPath);
        if (_Files.Count > 0)
        {
            _Files.Sort(delegate (RawFile x, RawFile y)
            {
                return x.getName().CompareTo(y.getName());
            });
        }

        RawFile _findFile = new RawFile(HardwareInterfaceManager.getFileNameFromAllPath(currentFilePath));
        _findFile.setLocation(currentFilePath);
        _CurrentIndex = MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService().GetFileIndexInList(_Files, _findFile);
        InitPreOrNextValue();
        Debug.Log("_Files count" + _Files.Count + "   _CurrentIndex:" + _CurrentIndex);
    }

    private void InitPreOrNextValue()
    {
        // A negative index means the current file was not located, so neither neighbour is
        // offered.
        if (_CurrentIndex < 0)
        {
            mExistPreFile = false;
            mExistNextFile = false;
            return;
        }
        if (_Files != null)
        {
            if (_CurrentIndex == 0)
            {
                mExistPreFile = false;
            }
            else
            {
                mExistPreFile = true;
            }
            // With a single file the index is both 0 and Count - 1, so both flags end false.
            if (_CurrentIndex == _Files.Count - 1)
            {
                mExistNextFile = false;
            }
            else
            {
                mExistNextFile = true;
            }
        }
    }

    public void PlayPre()
    {
        Play(GetIndex(-1));
    }

    public void PlayNext()
    {
        Play(GetIndex(1));
    }

    protected int GetIndex(int delta)
    {
        int count = _Files.Count;
        int index = _CurrentIndex;
        if (count == 0)
        {
            return -1;
        }
        // No range check: from index 0 PlayPre gets -1, which Play ignores; past the end _CurFile
        // returns null and PlayCurrent plays nothing, although _CurrentIndex still moves.
        index += delta;

        return index;
    }

    protected virtual void Play(int index)
    {
        if (index == -1)
        {
            Debug.Log("Index is -1 !");
            return;
        }

        // Selecting the index already current does not restart playback.
        if (index != _CurrentIndex)
        {
            _CurrentIndex = index;
            InitPreOrNextValue();
            PlayCurrent();
        }
    }

    protected void PlayCurrent()
    {
        if (_CurFile != null)
        {
            // The flag and URL are set on the shared service before PlayerFile, which is then
            // passed that same URL.
            PiPlayerService.mInstance.mIsPreOrNextFile = true;
            PiPlayerService.mInstance.mPlayerFileUrl = _CurFile.getLocation();
            PiPlayerService.mInstance.PlayerFile(PiPlayerService.mInstance.mPlayerFileUrl);
        }
    }
}
