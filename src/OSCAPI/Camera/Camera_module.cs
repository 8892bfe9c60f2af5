/*
 * Plain data classes that Unity's JsonUtility maps to and from the camera's JSON, by field name,
 * for info, state, update checks and command requests and replies. Every nested class carries
 * [Serializable], because JsonUtility skips nested objects whose types lack it. The command
 * classes derive from RspCommand, and OSCApiUtility.SendCommandExecute turns each class's full
 * type name into the command name it sends, so "OSCAPI.Camera.startSession" goes out as
 * "camera.startSession". Replies are first read as RspCommand, whose state decides when the next
 * queued command may be sent.
 */
using UnityEngine;

namespace OSCAPI.Camera
{
    #region Info State
    /// <summary>
    /// Reply shape for the /osc/info request sent by SendInfo. Field names must match the JSON keys
    /// exactly, because JsonUtility matches them by name and leaves fields with no matching key at
    /// their defaults.
    /// </summary>
    [System.Serializable]
    public class RspInfo
    {
        public string manufacturer;

        public string model;

        public string serialNumber;

        public string firmwareVersion;

        public string supportUrl;

        public bool gps;

        public bool gyro;

        public int uptime;

        public string[] api;

        /// <summary>
        /// Needs [Serializable] so that JsonUtility fills the endpoints field below; without it the
        /// field would stay null.
        /// </summary>
        [System.Serializable]
        public class endPointsStruct
        {
            public int httpPort;
            public int httpUpdatesPort;
            public int httpsPort;
            public int httpsUpdatesPort;
        }
        public endPointsStruct endpoints;

        public int apiLevel;

        public string _vendorSpecific;

    }
    /// <summary>
    /// Reply shape for the /osc/state request sent by SendState; the camera's values sit inside the
    /// nested state object.
    /// </summary>
    [System.Serializable]
    public class RspState
    {
        public string fingerprint;
        [System.Serializable]
        public class stateStruct
        {
            public string sessionId;
            public float batteryLevel;
            public bool storageChanged;
            public string storageUri;
            public string _vendorSpecific;
        }
        public stateStruct state;
    }
    [System.Serializable]
    public class ReqCheckForUpdates
    {
        public string stateFingerprint;

        public int waitTimeout;

    }
    [System.Serializable]
    public class RspCheckForUpdates
    {
        public string stateFingerprint;

        public int throttleTimeout;
        [System.Serializable]
        public class errorStruct
        {
            public string code;
            public string message;
        }
        public errorStruct error;

        /// <summary>
        /// camera._takePicture
        /// camera.startSession
        /// 任务名
        /// </summary>
        public string name;

        /// <summary>
        /// 当前命令的状态
        /// </summary>
        public string state;
    }
    #endregion

    #region Command

    /// <summary>
    /// T is not used by any field. The parameters field is a string holding already serialized
    /// JSON, the same form SendCommandExecute posts as the "parameters" form field.
    /// </summary>
    [System.Serializable]
    public class ReqCommandExecute<T>
    {

        /// <summary>
        /// 命令名称，camera._takePicture
        /// </summary>
        public string name;

        public string parameters;

    }

    [System.Serializable]
    public class ReqCommandStatus
    {
        /// <summary>
        /// 命令id： 3b2aa198e2649c86
        /// </summary>
        public string id;
    }

    /// <summary>
    /// Common reply fields. AsyncSendHttp reads every HTTP reply as this type and treats state
    /// "done" or "error" as the end of the command in flight. The key here is "errors", while
    /// subclasses add their own "error" field, so the two keys are read separately.
    /// </summary>
    [System.Serializable]
    public class RspCommand
    { 
        [System.Serializable]
        public class errorStruct
        {
            public string code;
            public string message;
        }

        [System.Serializable]
        public class progressStruct
        {
            public float completion;
        }

        public string name;
        public string state;
        public string id;
        public errorStruct errors;
        public progressStruct progress;
    }

    /// <summary>
    /// The class name is the wire command: SendCommandExecute sends "camera.searchDevice", so
    /// renaming a class changes the command sent. ProcessUdp reads UDP replies into this type and
    /// forwards only results.
    /// </summary>
    [System.Serializable]
    public class searchDevice:RspCommand
    { 
        [System.Serializable]
        public class Parameters
        {
            public string ip;
            public int port;
            public string sessionId;
            public string version;
        }

        public Parameters parameters;

        
        [System.Serializable]
        public class Results
        {
            public string ip;
            public int port;
            public string model;
            public string deviceName;
            public bool alreadyConnected;
        }

        public Results results;

        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }

        /// <summary>
        /// A separate "error" key beside the inherited "errors". A reply sets whichever key it
        /// contains, and the other stays null.
        /// </summary>
        public Error error;

    }

    /// <summary>
    /// startSession is the only command SendCommandExecute sends while no session id is set, and it
    /// goes out with header version 3.1.
    /// </summary>
    [System.Serializable]
    public class startSession:RspCommand
    { 
        [System.Serializable]
        public class Parameters
        {
            public string sessionId;         
            /// <summary>
            /// When serialized, 1800 is sent unless the caller changes it; on deserialization a
            /// timeout key in the JSON replaces it.
            /// </summary>
            public float timeout = 1800f;
        }

        public Parameters parameters;


        [System.Serializable]
        public class Results
        {
            public string sessionId;
            public float timeout;
            public string mode;
            public bool status;
            public string channel;
            public string firmwareVersion;
            public int exposureType;
        }

        public Results results;

        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }

        public Error error;

    }

    [System.Serializable]
    public class updateSession:RspCommand
    { 

        [System.Serializable]
        public class Parameters
        {
            public string sessionId;
            public float timeout;
        }

        public Parameters parameters;


        [System.Serializable]
        public class Results
        {
            public string sessionId;
            public float timeout;
        }

        public Results results;

        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }

        public Error error;

    }


    [System.Serializable]
    public class closeSession:RspCommand
    { 
        [System.Serializable]
        public class Parameters
        {
            public string sessionId;  
        }

        public Parameters parameters;  


        [System.Serializable]
        public class Error
        {
            public string code;
            public string message;
        }

        public Error error;
    }
    /// <summary>
    /// rtmpUrl is a top-level field rather than part of a Parameters object, so it serializes next
    /// to the inherited name, state and id keys.
    /// </summary>
    [System.Serializable]
    public class _setLiveRtmp:RspCommand
    {
        public string rtmpUrl;
    }
    #endregion
}
