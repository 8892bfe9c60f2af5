/*
 * Holds the RTSP start and stop request and response types. Both responses publish themselves
 * through Message.Send under their concrete class from sealed overrides.
 */
using CoreFramework;

namespace HardwareInterface
{
    public class REQ_RTSP_START_CMD : HardwareCommandBase
    {

    }
    public class RSP_RTSP_START_CMD : HardwareCommandBase
    {
        /// <summary>
        /// An int field, so _Code reads 0 until assigned; the start response carries a code where
        /// the stop response carries a bool.
        /// </summary>
        public int _Code;

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_RTSP_START_CMD>(this);
        }

    }
    public class REQ_RTSP_STOP_CMD : HardwareCommandBase
    {

    }
    public class RSP_RTSP_STOP_CMD : HardwareCommandBase
    {
        public bool _Success;

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_RTSP_STOP_CMD>(this);
        }
    }
}
