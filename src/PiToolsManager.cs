/*
 * Fits UI text into a pixel width by summing font glyph advances and cutting it with a "..."
 * suffix, and keeps a JSON list of recently saved URLs in main/LinkRecodData.txt under
 * Application.persistentDataPath. The width path runs StripLengthWithSuffix, which measures with
 * CalculateLengthOfText and cuts with StripLength. The URL path runs SaveLinkData: it ensures the
 * folder and file exist, reads the old list through ReadLinkData, moves or adds the URL at the
 * front and rewrites the whole file. DictionaryToJson is a separate MiniJSON wrapper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PiToolsManager : MonoSingleton<PiToolsManager>
{
    const string suffix = "...";
    const int max_width = 1380;
    /// <summary>
    /// Widths are font advance units at text.fontSize. Over-long input is cut to maxWidth minus
    /// suffixWidth, the measured width of "...", and then gets the suffix.
    /// </summary>
    public string StripLengthWithSuffix(string input, int maxWidth, Text text)
    {
        // The suffix is measured and subtracted from the budget only when the whole string is
        // wider than maxWidth; input that fits comes back unchanged with no suffix.
        if(CalculateLengthOfText(input,text) > maxWidth)
        {
            // suffixWidth is recomputed before each cut, so it matches the current font, size and
            // style rather than its initial value.
            suffixWidth = CalculateLengthOfText(suffix, text);
            return StripLength(input, maxWidth - suffixWidth, text) + suffix;
        }else{
            return input;
        }
    }

    private int suffixWidth = 3;

    /// <summary>
    /// Walks the characters adding each advance and returns the longest prefix that fits. The
    /// character that crosses maxWidth is kept when that leaves the total closer to maxWidth than
    /// stopping before it. Example: maxWidth 100, width so far 95, next advance 8 gives 103;
    /// 103-100=3 is not more than 100-95=5, so it is kept and the result is 3 units over. With
    /// advance 12 the overshoot 7 beats 5, and it is dropped.
    /// </summary>
    private string StripLength(string input, int maxWidth, Text text)
    {
        int currentWidth = 0;
        Font font = text.font;
        // Glyphs must be requested at this size and style before GetCharacterInfo can report their
        // advances.
        font.RequestCharactersInTexture(input, text.fontSize, text.fontStyle);
        CharacterInfo characterInfo = new CharacterInfo();
        char[] chars = input.ToCharArray();
        int index = 0;
        foreach (var c in chars)
        {
            font.GetCharacterInfo(c, out characterInfo, text.fontSize);
            int nextWidth = currentWidth + characterInfo.advance;
            if(nextWidth > maxWidth)
            {
                if(Mathf.Abs(nextWidth - maxWidth) > Mathf.Abs(maxWidth - currentWidth))
                {
                    
                }else{
                    currentWidth = nextWidth;
                    index++; 
                }
                break;    
            }
            currentWidth += characterInfo.advance;
            index++;
        }
        // index counts the characters accepted, so Substring returns a prefix; if the loop never
        // breaks, it is the whole input.
        return input.Substring(0,index);
    }
    /// <summary>
    /// Returns the sum of glyph advances at text.fontSize, or 0 for null or empty text; it is the
    /// same per-character sum StripLength uses.
    /// </summary>
    private int CalculateLengthOfText(string message,Text text)
    {
        if(message.IsNullOrEmpty()){
            return 0;
        }

        int totalLength = 0;

        Font font = text.font;
        font.RequestCharactersInTexture(message, text.fontSize, text.fontStyle);
        CharacterInfo characterInfo = new CharacterInfo();

        char[] chars = message.ToCharArray();
        
        foreach (var c in chars)
        {
            font.GetCharacterInfo(c, out characterInfo, text.fontSize);
            totalLength += characterInfo.advance;
        }

        return totalLength;
    }

    /// <summary>
    /// Creates the directory when it does not exist; an existing one is left as is.
    /// </summary>
    private void checkDir(string filePath)
    {
        if (filePath == null)
        {
            Debug.LogError("checkDir() filePath == null!");
        }

        if (!Directory.Exists(filePath))
        {
            Directory.CreateDirectory(filePath);
        }
    }

    /// <summary>
    /// Records url as the newest link with id 0. On the first call checkFile has just created an
    /// empty file, so a one-entry list is written. Later calls load the list, age entries, then put
    /// the new entry in front. Example: with [a(0), b(1)], saving b raises a's id to 1, finds and
    /// removes b, stops, and inserting b gives [b(0), a(1)].
    /// </summary>
    public void SaveLinkData(int id, string url)
    {
        checkDir(Application.persistentDataPath + "/main");

        if (!checkFile(Application.persistentDataPath + "/main/LinkRecodData.txt"))
        {
            // 第一次写入URL数据
            LinkInfo info = new LinkInfo();
            info.id = 0;
            info.url = url;

            LinkInfos linkInfos = new LinkInfos();
            linkInfos.infos = new List<LinkInfo>();
            linkInfos.infos.Add(info);

            string json = JsonUtility.ToJson(linkInfos);
            Stream stream = new FileStream(Application.persistentDataPath + "/main/LinkRecodData.txt", FileMode.Create);
            byte[] bytes = new UTF8Encoding().GetBytes(json);
            stream.Write(bytes, 0, bytes.Length);
            stream.Close();
            stream.Dispose();
        }
        else
        {
            // URL数据写入更新
            jsonStr = ReadLinkData();
            LinkInfo info = new LinkInfo();
            info.id = 0;
            info.url = url;

            LinkInfos linkInfos = JsonUtility.FromJson<LinkInfos>(jsonStr);
            // Ids grow by one per save for the entries the loop reaches, so they act as ages, and
            // an entry reaching 20 is removed. A matching URL is removed instead of aged and ends
            // the loop, so entries after it keep their ids.
            for (int i = 0; i < linkInfos.infos.Count; i++)
            {
                if (url == linkInfos.infos[i].url)
                {
                    linkInfos.infos.Remove(linkInfos.infos[i]);
                    mIsSameUrl = true;
                }
                if (mIsSameUrl)
                {
                    mIsSameUrl = false;
                    break;
                }
                linkInfos.infos[i].id++;
                if (linkInfos.infos[i].id >= 20)
                {
                    // 最多只记录20条URL数据
                    linkInfos.infos.Remove(linkInfos.infos[i]);
                }
            }

            linkInfos.infos.Insert(0,info);
            // The file is deleted and then recreated with FileMode.Create, so it holds only the
            // new JSON.
            DeleteLinkDataFile();

            Stream stream = new FileStream(Application.persistentDataPath + "/main/LinkRecodData.txt", FileMode.Create);
            string json = JsonUtility.ToJson(linkInfos);
            byte[] bytes = new UTF8Encoding().GetBytes(json);
            stream.Write(bytes, 0, bytes.Length);
            stream.Close();
            stream.Dispose();
            // jsonStr only carries the text between ReadLinkData and parsing, so it is cleared
            // after the write.
            jsonStr = "";
        }
    }

    public static string DictionaryToJson(Dictionary<string, string> myDic)
    {
        return MiniJSON.jsonEncode(myDic);
    }

    /// <summary>
    /// Returns whether the file already existed; when it did not, an empty file is created and its
    /// handle disposed at once so it is not left open.
    /// </summary>
    private bool checkFile(string filePath)
    {
        if (!File.Exists(filePath))
        {
            File.Create(filePath).Dispose();
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Returns the file's full text, or an empty string when the file is missing.
    /// </summary>
    public string ReadLinkData()
    {
        string text = "";
        if (File.Exists(Application.persistentDataPath + "/main/LinkRecodData.txt"))
        {
            text = File.ReadAllText(Application.persistentDataPath + "/main/LinkRecodData.txt");
        }
        return text;
    }

    public void DeleteLinkDataFile()
    {
        File.Delete(Application.persistentDataPath + "/main/LinkRecodData.txt");
    }

    /// <summary>
    /// Set only when a saved URL matches and cleared in the same iteration, so it is false between
    /// calls.
    /// </summary>
    bool mIsSameUrl;
    string jsonStr;

    /// <summary>
    /// id is the entry's age, 0 for the newest save.
    /// </summary>
    [Serializable]
    public class LinkInfo
    {
        public int id;
        public string url;

    }

    /// <summary>
    /// JsonUtility serializes objects rather than bare lists, so the list sits in this wrapper and
    /// the file holds an object with an infos array.
    /// </summary>
    [Serializable]
    public class LinkInfos
    {
        public List<LinkInfo> infos;
    }
}
