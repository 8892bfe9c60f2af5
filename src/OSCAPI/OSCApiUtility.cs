/*
 * Sends OSC HTTP requests to the camera and hands replies back to PiPlayerService on Unity's main
 * thread through queues drained in Update. Commands from SendCommandExecute are queued as
 * unstarted coroutines and released one at a time by the static _IsSend gate. AsyncSendHttp
 * reopens that gate when a reply reports "done" or "error", when the reply cannot be parsed, or
 * when the request fails while a session is open. Heartbeats, info, state and status queries skip
 * the command queue, and pending status queries hold it back. UDP search replies come in through
 * ProcessUdp and reach PiPlayerService the same way.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using AndriodInterface;
using HardwareInterface;
using HardwareInterface.OSCA;
using HardwareInterface.PIPlayer;
using System.Text;
using System;
using System.Net;
using System.IO;
using System.Net.Sockets;
using OSCAPI.Camera;

namespace OSCAPI
{
    public class OSCApiUtility : MonoBehaviour
    {

        /// <summary>
        /// While empty, SendCommandExecute drops every command except startSession, and
        /// AsyncSendHttp does not react to request failures.
        /// </summary>
        public static string _CurrentSessionID;
        public string _URL; 
        public static string _HttpHeader = "http://";
        public static int _Port = 8080;

        [HideInInspector]
        public static OSCApiUtility mInstance;

        private System.Security.Cryptography.X509Certificates.X509Certificate _HttpsCer; 
        private void Awake()
        { 
            Debug.Log("OSCApiUtility Awake"); 
            mInstance = this; 
        } 

        // Use this for initialization
        void Start()
        {
        } 

        public void Test()
        {
        }

        /// <param name="url">not with http</param>
        public void SetUrl(string url)
        {
            _URL = _HttpHeader + url + ":" + _Port; 
        } 

        #region serialize & Deserialize
        public byte[] Serialize<T>(T obj)
        {
            return Encoding.ASCII.GetBytes(SerializeString(obj));
        }
        public string SerializeString<T>(T obj)
        {
            return JsonUtility.ToJson(obj);
        }

        /// <summary>
        /// Any exception, including from the UTF-8 decode or from JsonUtility, yields default(T),
        /// which is null for the classes used here, so callers must check for null.
        /// </summary>
        public T Deserialize<T>(byte[] bytes)
        {
            try
            {
                return Deserialize<T>(System.Text.Encoding.UTF8.GetString(bytes));
            }
            catch (Exception)
            {

                return default(T);
            }
        }
        public T Deserialize<T>(string jsonStr)
        {
            try
            {
                return JsonUtility.FromJson<T>(jsonStr);
            }
            catch (Exception)
            {

                return default(T);
            }
        }
        #endregion

        #region Send Command

        #region Info State
        /// <summary>
        /// With no form data, AsyncSendHttp issues a GET. The raw reply text goes to _HttpQueue
        /// like any command reply.
        /// </summary>
        public void SendInfo()
        {
            var url = _URL + "/osc/info"; 
            StartCoroutine(AsyncSendHttp(url)); 
        }
        public void SendState()
        {
            var url = _URL + "/osc/state"; 
            StartCoroutine(AsyncSendHttp(url));
        }
        #endregion

        /// <summary>
        /// The command name comes from the runtime type: "OSCAPI.Camera.closeSession" becomes
        /// "camera.closeSession" after the namespace prefix is replaced. The whole object is
        /// serialized as the parameters string, inherited reply fields included.
        /// </summary>
        public void SendCommandExecute<T>(T obj)
        { 
            var strType = obj.GetType().ToString();
            var parameters = SerializeString(obj);

            if (!strType.Contains("startSession") && string.IsNullOrEmpty(_CurrentSessionID))
            {
                return;
            }


            var url = _URL + "/osc/commands/execute";

            strType = strType.Replace("OSCAPI.Camera", "camera");


            Dictionary<string, string> formdata = new Dictionary<string, string>();
            formdata.Add("name", strType);
            formdata.Add("parameters", parameters);

            Dictionary<string, string> header = new Dictionary<string, string>();

            // The version header depends on the command name. Only the Ex professional commands
            // also look at the camera firmware: 4.3 or higher sends "4.3", and below that, for
            // example 4.2, sends "3.3".
            if (strType == "camera.startSession" ||
                     strType == "camera._getHeart" ||
                     strType == "camera._changeResolutionEx"
                                          )
            {

                header.Add("version", "3.1");
            }
            else if (strType == "camera._getPhotoArgs" ||
                                       strType == "camera._setPhotoArgs" ||
                                       strType == "camera._getProfessional" ||
                                       strType == "camera._setProfessional"
                                      )
            {
                header.Add("version", "3.2");
            }
            else if (strType == "camera._setProfessionalEx" ||
                                      strType == "camera._getProfessionalEx"
                                    )
            {
                if (PiPlayerService.mInstance.GetFirmwareVersion() >= 4.3f)
                {
                    header.Add("version", "4.3");
                }
                else
                {
                    header.Add("version", "3.3");
                }
            }
            else
            {

                header.Add("version", "3.0");
            }

            // Heartbeats start at once and are never queued. They still run through AsyncSendHttp,
            // so their reply or failure can reopen the _IsSend gate.
            if (strType == "camera._getHeart")
            {
                StartCoroutine(AsyncSendHttp(url, formdata, header));
                return;
            }

            Debug.LogFormat("开始入列：{0}", strType);
            // Reopening the gate lets a new session start even if an earlier command never got a
            // final reply.
            if (strType == "camera.startSession")
            {
                _IsSend = true;
            }

            // The enumerator does not run until Update passes it to StartCoroutine, so the request
            // is not sent here.
            _SendQueue.Enqueue(AsyncSendHttp(url, formdata, header));

        }

        /// <summary>
        /// 此方法用来延时查询消息状态，否则容易触发bug
        /// </summary>
        /// <param name="id"></param>
        /// <param name="time"></param>
        public void DelaySendCommandStatus(string id, float time = 0.5f)
        {
            // While this queue is not empty, Update holds back queued commands. It starts one
            // delayed status query per frame, and each waits its own delay.
            _StatusQueue.Enqueue(ReadSendCommandStatus(id, time));
        }

        IEnumerator ReadSendCommandStatus(string id, float time)
        {
            yield return new WaitForSeconds(time);
            SendCommandStatus(id);
        }


        public void SendCommandStatus(string id)
        { 
            var url = _URL + "/osc/commands/status";
             
            Dictionary<string, string> formdata = new Dictionary<string, string>();
            formdata.Add("id", id);

            StartCoroutine(AsyncSendHttp(url, formdata)); 
        }
        #endregion 

        #region Send Status and command
        /// <summary>
        /// Posts the entries as form fields when formdata is given and issues a plain GET
        /// otherwise. The custom headers are used only on the POST path.
        /// </summary>
        IEnumerator AsyncSendHttp(string url, Dictionary<string, string> formdata = null, Dictionary<string, string> header = null)
        {
            WWW www;
            if (formdata != null)
            {
                WWWForm form = new WWWForm();
                foreach (KeyValuePair<string, string> post_arg in formdata)
                {
                    form.AddField(post_arg.Key, post_arg.Value);
                }
                byte[] entity = form.data;
                www = new WWW(url, entity, header);  

            }
            else
            {
                www = new WWW(url);
            }

            yield return www;
            if (www.error != null)
            { 
                if (!string.IsNullOrEmpty(_CurrentSessionID))
                {
                    ATrace.Log("AsyncSendHttp WWW error:" + www.error);

                    // A failure releases the gate so the next queued command can go instead of
                    // blocking the queue for good.
                    _IsSend = true;
                    // A heartbeat that fails while online: the camera is gone.
                    if (formdata != null && formdata.ContainsValue("camera._getHeart") && MonoSingleton<HardwareInterfaceManager>.Instance.IsOnline())
                    {
                        UNDLTool.getInstance().CancelDownload();
                        MonoSingleton<HardwareInterfaceManager>.Instance.SetOnline(false, true);
                    }
                }
            }
            else
            {
                if (www.isDone)
                {
                    // Unparseable text gives null, which also reopens the gate below. The raw text
                    // is queued either way.
                    RspCommand response = Deserialize<RspCommand>(www.text);

                    if(response != null && response.id != "camera._getHeart")
                    {
                        Debug.LogFormat("收到消息，ID：{0} 状态：{1}", response.id, response.state);
                    } 

                    if (response == null || response.state == "done" ||
                           response.state == "error" )
                    {
                        _IsSend = true;
                    }

                    _HttpQueue.Enqueue(www.text);
                }
            } 

        } 

        /// <summary>
        /// Does nothing unless the URL starts with the current _HttpHeader. The reply arrives in
        /// GetResponseCallback, which adds it to _HttpQueue for Update to pass on.
        /// </summary>
        IEnumerator AsyncSendHttps(string url, StringBuilder postdata, string method, string contentType)
        {
            if (!url.StartsWith(_HttpHeader))
            {
                yield break;
            }

            try
            {
                ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                if (_HttpHeader.Contains("https"))
                {
                    request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.MutualAuthRequested;
                    request.ClientCertificates.Add(_HttpsCer);
                } 

                if (!string.IsNullOrEmpty(method))
                {
                    request.Method = method;
                }
                if (!string.IsNullOrEmpty(contentType))
                {
                    request.ContentType = contentType;
                }

                if (postdata != null)
                {
                    ASCIIEncoding encoding = new ASCIIEncoding();
                    byte[] data = encoding.GetBytes(postdata.ToString());
                    request.ContentLength = data.Length;
                    Stream writer = request.GetRequestStream();
                    writer.Write(data, 0, data.Length);
                    writer.Close();
                }

                request.BeginGetResponse(new AsyncCallback(GetResponseCallback), request);

            }
            catch (Exception err)  
            {
                ATrace.Log("AsyncSendHttps Error" + err.ToString());

                if (!string.IsNullOrEmpty(_CurrentSessionID))
                {
                     
                    MonoSingleton<HardwareInterfaceManager>.Instance.SetOnline(false, true);
                }
            }

            yield return 0;
        }
        /// <summary>
        /// 验证服务器证书
        /// </summary>
        public bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return true; //总是接受  
        }
        /// <summary>
        /// If EndGetResponse throws, reader stays null and nothing is queued for this request.
        /// </summary>
        void GetResponseCallback(IAsyncResult ar)
        {
            StreamReader reader = null;
            HttpWebRequest request = (HttpWebRequest)ar.AsyncState;

            try
            {
                reader = new StreamReader(request.EndGetResponse(ar).GetResponseStream());
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }

            if (reader != null)
            {
                _HttpQueue.Enqueue(reader.ReadToEnd());
            }
        }  
        #endregion

        #region Udp
        /// <summary>
        /// If deserialization returns null, reading results throws, and the catch below logs it, so
        /// nothing is queued for that packet.
        /// </summary>
        public void ProcessUdp(byte[] revdata)
        {
            if (revdata == null || revdata.Length == 0)
            {
                ATrace.Log("ProcessUdp Empty");
                return;
            }
            try
            {
                var response = OSCApiUtility.mInstance.Deserialize<searchDevice>(revdata);
                var result = response.results;

                UDPData data = new UDPData();
                data.data = result;
                data.type = HardwareInterface.OSCA.OSCType.rspSearchDevice;

                _UDPQueue.Enqueue(data);
            }
            catch (Exception e)
            {
                ATrace.Log("ProcessUdp Error" + e.ToString());
            }
        }
        #endregion


        /// <summary>
        /// These queues carry work into Update. Each frame hands at most one UDP reply and one HTTP
        /// reply to PiPlayerService.
        /// </summary>
        Queue<UDPData> _UDPQueue = new Queue<UDPData>();
        Queue<string> _HttpQueue = new Queue<string>();
        Queue<IEnumerator> _SendQueue = new Queue<IEnumerator>();
        Queue<IEnumerator> _StatusQueue = new Queue<IEnumerator>();

        /// <summary>
        /// True when no queued command is in flight. It is static, so all instances share it.
        /// </summary>
        private static bool _IsSend = true;
        // Update is called once per frame
        void Update()
        {
            // A queued command starts only when the gate is open and no status query is pending,
            // and at most one starts per frame. The gate is closed before starting so the next
            // frame cannot start a second one.
            if (_SendQueue.Count > 0 && _StatusQueue.Count == 0 &&  _IsSend)
            {
                _IsSend = false;

                StartCoroutine(_SendQueue.Dequeue());
            }

            if (_StatusQueue.Count > 0)
            {
                StartCoroutine(_StatusQueue.Dequeue());
            }

            if (_UDPQueue.Count > 0)
            {
                UDPData data = _UDPQueue.Dequeue();
                PiPlayerService.mInstance.OnReciveUDPData(data.type, data.data);

            }

            if (_HttpQueue.Count > 0)
            {
                string http = _HttpQueue.Dequeue();

                PiPlayerService.mInstance.OnReciveHttpData(http);
            }

        }

        /// <summary>
        /// For rspSearchDevice, data holds the searchDevice.Results taken from the UDP reply.
        /// </summary>
        public class UDPData
        {
            public OSCType type;
            public object data;
        }
    }
}
