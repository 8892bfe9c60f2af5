/*
 * Handles the RTSP mode response by updating the connected device's mode values before publishing.
 * ProcessRsp sets photo mode to 0, video mode to 0 and RTSP mode to 1 through SetValueByCmd, then
 * calls the sealed SendMessage, which passes the instance to Message.Send. The override does not
 * call the base ProcessRsp, so only these steps run.
 */
using CoreFramework;
using UnityEngine;
namespace HardwareInterface
{
    public class REQ_SET_RTSP_MODE_CMD : HardwareCommandBase
    {

    }

    public class RSP_SET_RTSP_MODE_CMD : HardwareCommandBase
    {
        public enum ECONNTECTSTATE
        {
            NUll,
            ECS_SUCCESS,
            ECS_FAILED,
            ECS_OFF_LINE,
            ECS_TIMEOUT_RECONNECT_RESP,
            GET_IQPARAM_RESP,
        }

        public ECONNTECTSTATE _State;
        public override void ProcessRsp(object data)
        {
            // After these three writes photo and video are 0 and RTSP is 1, so RTSP is the only
            // mode flag set; the video mode handler writes the mirror pattern.
            HardwareInterfaceManager.Instance.GetConnectDevice().SetValueByCmd(ENUM_COMMAND_DEF.REQ_SET_PHOTO_MODE, 0, null);
            HardwareInterfaceManager.Instance.GetConnectDevice().SetValueByCmd(ENUM_COMMAND_DEF.REQ_SET_VIDEO_MODE, 0, null);
            HardwareInterfaceManager.Instance.GetConnectDevice().SetValueByCmd(ENUM_COMMAND_DEF.REQ_SET_RTSP_MODE, 1, null);

            // Publishing comes after the writes, so a handler reacting to RSP_SET_RTSP_MODE_CMD
            // that queries the device finds the updated mode values.
            SendMessage();

        }

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_SET_RTSP_MODE_CMD>(this);
        }
    }
}
