/*
 * Holds three on/off flags and converts them to and from a JSON object with the keys gallery,
 * preview and live using LitJson. JsonBooToString also keeps the last produced text in str.
 */
using UnityEngine;
using System;

using LitJson;

public class JsonGyro
{
    public string str;
    private bool gallery = false;
    public bool Gallery
    {
        get { return gallery; }
        set { gallery = value; }
    }
    private bool preview = false;
    public bool Preview
    {
        get { return preview; }
        set { preview = value; }
    }
    private bool live = false;
    public bool Live
    {
        get { return live; }
        set { live = value; }
    }
    public JsonGyro(bool gallery, bool preview, bool live)
    {
        this.Gallery = gallery;
        this.Preview = preview;
        this.Live = live;
    }

    public string JsonBooToString()
    {
        LitJson.JsonData json = new LitJson.JsonData();
        json["gallery"] = this.Gallery;
        json["preview"] = this.Preview;
        json["live"] = this.Live;
        str = LitJson.JsonMapper.ToJson(json);
        return str;
    }

    public static JsonGyro JsonStringToBool(string forbool)
    {
        // An empty or missing string gives the defaults: gallery on, preview and live off.
        if (forbool.IsNullOrEmpty())
        {
            return new JsonGyro(true, false, false);
        }
        else
        {
            LitJson.JsonData json = new LitJson.JsonData();
            json = LitJson.JsonMapper.ToObject(forbool);
            // Each value is turned back into its JSON text, true or false, which Boolean.Parse
            // reads. All three keys are read.
            return new JsonGyro(Boolean.Parse(json["gallery"].ToJson()), Boolean.Parse(json["preview"].ToJson()), Boolean.Parse(json["live"].ToJson()));
        }
    }    
}
