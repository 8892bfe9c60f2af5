using UnityEngine;
using System.Collections.Generic;


namespace OSCAPI.Camera {
    [System.Serializable]
    public class takePictureLevel1:RspCommand
    {
        //==========parameter================
        //[name=sessionId] if sessionId is omitted, photographing will be performed under default shooting conditions.
        //[name=timeout  ] This parameter can be used when timeout is different from the value specified in Protocol.(timeout is realized internally by CameraAgent.)
        //[name=waitUntilStitchingComplete]When using dual fish-eye camera  true::When camera.takePicture command is executed, all processing including stitching operation is  done. and the command is completed.
        //false:When camera.takePicture command is executed, only the recording is completed,
        // and the stitching operation is processed internally.
        //The command will be completed immediately.
        //In this case, results.state becomes “inProgress”, and a user can still execute and processmode command,
        //but photographing and stitching will be error(disabled responsing is returned)
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters{
            public string sessionId;
        }

        //=========results==============
        public Results results;

        //=========results subdomain declaration==============

        [System.Serializable]
        public class Results{
            public string fileUri;
        }

        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class takePicture:RspCommand{
        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]
        public class Results{
             public System.DateTime dateTimeZone;
             public string fileUrl;
             public int height;
             public bool isProcessed;
             public float lat;
             public float lng;
             public string name;
             public long size;
             public string thumbnail;
             public int width;
             public bool stitch;
             public bool visibleOnMobile;
        }

        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class processPicture : RspCommand
    {
        //==========parameter================
        //[name=file ] if the parameter is provided, the provided file is processed.
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string[] previewFileUrls;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============

        [System.Serializable]
        public class Results
        {
            public List<previewToFinalFileUrl> previewToFinalFileUrls = new List<previewToFinalFileUrl>();
            [System.Serializable]
            public class previewToFinalFileUrl
            {
                public string finalFileUrls;
            }
        }

        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class startCapture : RspCommand
    {
        //==========results================
        public Results results;
        //=========results subdomain declaration==============

        [System.Serializable]
        public class Results
        {
            public string[] fileUrls;
        }

        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class stopCapture : RspCommand
    {
        //==========results================
        public Results results;
        //=========results subdomain declaration==============

        [System.Serializable]
        public class Results
        {
            public string[] fileUrls;
            public System.DateTime dateTimeZone;
            public string fileUrl;
            public int height;
            public bool isProcessed;
            public float lat;
            public float lng;
            public string name;
            public long size;
            public string thumbnail;
            public int width;
            public string codec;
            public string fps;
            public string duration;
            public bool visibleOnMobile;
            public bool stitch;
        }

        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class getLivePreview:RspCommand
    {
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class listImages : RspCommand
    {
        //==========parameter================
        //[name=entryCount ] The number of entries to be returned in a single API call
        //[name=maxSize ] If the file size exceeds the value when getting an image, an error (invalidParameterValue) is returned.
        //[name=includeThumb ] if setting of CameraOptions(option name="includeThumb") is provided, override the setting temporarily.
        //----same as takePicture.includeThumb---
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public int entryCount;
            public int maxSize;
            public bool includeThumb;
        }

        //==========results================
        public Results results;
        //=========entries and continuationToken===============

        [System.Serializable]
        public class Results : RspCommand
        {
            //totalEntries; is included if entryCount == 0
            public int totalEntries;
            public string continuationToken;
            public List<Entry> entries = new List<Entry>();
            [System.Serializable]
            public class Entry
            {
                public string name;
                public string uri;
                public long size;
                //videoTimeZone In a combination of yyyy: MM: DD: HH: mm: ss sTZD format based on the time specified by options , e.g.) 2004-07-23T20: 02: 26 + 07: 00
                public System.DateTime dateTimeZone;
                public float lat;
                public float lng;
                public int width;
                public int height;
                public string thumbnail;

            }
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {

            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class listFiles : RspCommand
    {
        //The normal response of API command is in JSON format,
        //but the optional response can be a binary as a parameter(MIME type ='multipart/x-mixed-replace'). Please refer to the multipart/x-mixed-replace document.
        //==========parameter================
        //[name=fileType ] the type of file to be listed, it could be "all","image","video" or "audio".
        //[name=startPosition ] the start position of picture info to be listed
        //[name=entryCount ] The number of entries to be returned in a single API call
        //                     If 0 is specified, total number of files can be obtained.
        //[name=maxSize ] if system supports more times of files than entryCount, partial results will be returned.
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string fileType;
            public int startPosition;
            public int entryCount;
            public int maxSize;
        }

        //==========results================
        public Results results;
        //=========entries and continuationToken===============
        [System.Serializable]
        public class Results
        {
            public List<Entry> entries;
            public int totalEntries;
            public string continuationToken;

            [System.Serializable]
            public class Entry
            {
                public string name;
                public string fileUrl;
                public long size;
                //videoTimeZoneIn a combination of yyyy: MM: DD: HH: mm: ss sTZD format based on the time specified by options , e.g.) 2004-07-23T20: 02: 26 + 07: 00
                public System.DateTime dateTimeZone;
                public float lat;
                public float lng;
                public int width;
                public int height;
                public string thumbnail;
                //If  an entry is for an image, "isProcessed" member must be included in the entry.
                //If it is true, the most recent "calibrate" command has been applied to the target image.
                //If "isProcessed" is false or omitted in a returned entry in app side, camera.processPicture() should be called.
                public bool isProcessed;
                //If an entry is for a video, "previewUrl" member must be included in the entry.
                public string previewUrl;
                // If an entry is for a video generated from shooting by the frame sequential method, "codec", "fps", or "duration" must be included in the entry.
                // Optional members for a jpge files
                public string codec;
                public string fps;
                public string duration;
                public bool visibleOnMobile;
                public bool stitch;
            }
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class deleteLevel1 : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string fileUri;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {

            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class delete : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string[] fileUrls;
        }
        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]
        public class Results
        {
            public string[] fileUrls;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class getImage : RspCommand
    {
        //==========parameter================
        //[name=maxSize ] If the file size exceeds the value, an error  is returned or the size of returned binary is convert to approximately the value
        //[name=_orientation]option.panoramaView
        //[name=_projectionType]panorama.projectionType
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string fileUri;
            public int maxSize;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class getMetadata : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string fileUri;
        }
        //==========results================
        public Results results;
        [System.Serializable]
        public class Results
        {
            public Exif exif = new Exif();
            public Xmp xmp = new Xmp();
            [System.Serializable]
            public class Exif
            {
                public int ImageWidth;
                public int ImageLength;
            }
            [System.Serializable]
            public class Xmp
            {
                public string ProjectionType;
                //Whether to use partial view by default. Either false or true.
                public bool UsePanoramaView;
            }
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class setOptionsLevel1:RspCommand
    {
        //==========parameter================
        //[name=sessionId] if sessionId is omitted, the options will be refered to options for preview,
        //otherwise options for still image and video.
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
			public string sessionId;
            public Option options;
            [System.Serializable]
            public class Option
            {
				public int isoBalance;
            }
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {

            public string code;
            public string message;
        }
    }

    [System.Serializable]
    public class setOptions : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public Option options;
            [System.Serializable]
            public class Option
            {
                public int iso;
                public int captureInterval;
            }
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class getOptionsLevel1:RspCommand
    {
        //==========parameter================
        //[name=sessionId] if sessionId is omitted, the options will be refered to options for preview,
        //otherwise options for still image or video.
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string sessionId;
            public string[] optionNames;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            public Option options;
            [System.Serializable]
            public class Option
            {
                public int iso;
                public int[] isoSupport;
            };
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {

            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class getOptions : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string[] optionNames;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            public Option options = new Option();
            [System.Serializable]
            public class Option
            {
                public int iso;
                public int[] isoSupport;
            };
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {

            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class reset : RspCommand
    {
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class switchWifi : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string preSharedKey;
            public string wifiSsid;
            public string wifiPwd;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {

            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class upLoadFile : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string fileUrl;
            public string uploadUrl;
            public string accessToken;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {

            public string code;
            public string message;
        }
    }

    [System.Serializable]
    public class _startPreview : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public float timeout = 10;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            public string sessionId;
            public float timeout;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class _stopPreview : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public float timeout = 10;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            public string sessionId;
            public float timeout;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class _changeResolution : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string type;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            public string sessionId;
            public float timeout;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class _changeResolutionEx : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string type;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            public string sessionId;
            public float timeout;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }

    
    [System.Serializable]
    public class _setResolution : RspCommand
    {
		public enum EType
        {
            ET_PHOTO,
            ET_VIDEO,
            ET_VIDEO_FEYE,
        };
        public static EType etype = EType.ET_PHOTO;

        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string type;       //=_captureMode
            public string resolution; //=_remoteResolution
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            public string sessionId;
            public float timeout;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    
    [System.Serializable]
    public class _testCommand : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string type;
            public string value;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            public string _testCommandType;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }

    /////////////////////////////////////////////////////////////////////////////////
    [System.Serializable]
    public class _getResolution : RspCommand
    {
        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            public string resolutionphoto;
            public string resolutionvideo;
            public string resolutionvideo_feye;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }


    [System.Serializable]
    public class _setDelay : RspCommand
    {

        public enum EType
        {
            ET_PHOTO,
            ET_VIDEO,
            ET_VIDEO_FEYE,
            ET_VIDEO_STREET,
        }
        public static EType etype = EType.ET_PHOTO;

        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string type;         //=_captureMode
            public int delay;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            public string sessionId;
            public float timeout;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }

    [System.Serializable]
    public class _getDelay : RspCommand
    {
        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            //photo
            public int delayphoto;
            //video
            public int delayvideo;
            //video fisheye
            public int delayvideo_feye;
            //video street view
            public int delayvideo_street_view;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class _setProcess : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public bool process;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            //photo
            public bool process;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class _getProcess : RspCommand
    {
        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            //photo
            public bool process;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class _setSaveFish : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public bool fishopen;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            //photo
            public bool fishopen;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class _getSaveFish : RspCommand
    {
        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            //photo
            public bool fishopen;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class _getHeart : RspCommand
    {
        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            //photo
            public bool fishopen;
            public string battery;
            public string videoTime;
            public bool pushStream;
            public int tick;
            public double latitude;
            public double longitude;

        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class _sendGPS : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public float latitude;
            public float longitude;
            public string type;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class _getPhotoArgs : RspCommand
    {
        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            public bool gyroscope;
            public bool flow;
            public bool hdr;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class _setPhotoArgs : RspCommand
    {
        public enum EType
        {
            ET_GYROSCOPE,
            ET_FLOW,
            ET_HDR,

        }
        public static EType etype = EType.ET_GYROSCOPE;

        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            //mode参数为取值1-4的整数，1代表平拍，2代表运动，3代表列车，4代表黄昏。
            public int mode;
            public string type;
            public bool value;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }


    [System.Serializable]
    public class _getProfessional : RspCommand
    {
        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
            public int ev;
            public int iso;
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }

    [System.Serializable]
    public class _setProfessional : RspCommand
    {
        public enum EType
        {
            ET_ISO,
            ET_EV,

        }
        public static EType etype = EType.ET_ISO;

        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string type;
            public int value;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class _getProfessionalEx : RspCommand
    {
        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public int proId;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]
        public class Results
        {
            public int exposure;		//0代表ev,1代表Exposure time
            public int exposureType;    //曝光类型 取值为0-8 代表不同的白平衡类型
            public int ev;
            public int iso;
            public int distance;        //焦距
            public int proId;			//对焦方式，取值为0-6分别代表不同的对焦模式
            public int manualISO;		//0自动1手动
            public int wb;				//白平衡
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
    [System.Serializable]
    public class _setProfessionalEx : RspCommand
    {
        public enum EType
        {
            ET_EVTIME,
            ET_ISO,
            ET_EV,
            ET_WB,
			ET_DISTANCE,

        }
        public static EType etype = EType.ET_ISO;

        //==========parameter================
        public Parameters parameters;

        //=========parameter subdomain declaration==============
        [System.Serializable]
        public class Parameters
        {
            public string type;
            public int value;
            public int proId;
            public int mode;
        }

        //==========results================
        public Results results;

        //=========results subdomain declaration==============
        [System.Serializable]

        public class Results
        {
        }
        //=========error===============
        public Error error;
        //=========error subdomain declaration==============
        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }
    }
}
