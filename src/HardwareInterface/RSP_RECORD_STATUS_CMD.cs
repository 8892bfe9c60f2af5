/*
 * Defines the record status, stop and time response types plus request types for stop and time.
 * Each response publishes itself through Message.Send from a sealed SendMessage override, always
 * naming its own class as the type argument.
 */
using CoreFramework;
using UnityEngine;
namespace HardwareInterface
{
    public class RSP_RECORD_STATUS_CMD : HardwareCommandBase
    {
        /// <summary>
        /// A bool field defaults to false, so _Success reads false on a new instance; nothing in
        /// this class assigns it.
        /// </summary>
        public bool _Success;

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_RECORD_STATUS_CMD>(this);
        }
    }
    public class REQ_RECORD_STOP_CMD : HardwareCommandBase
    {

    }
    public class RSP_RECORD_STOP_CMD : HardwareCommandBase
    {
        /// <summary>
        /// Same rule as the status response: false until assigned by other code.
        /// </summary>
        public bool _Success;

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_RECORD_STOP_CMD>(this);
        }
    }
    public class REQ_RECORD_TIME_CMD : HardwareCommandBase
    {

    }
    public class RSP_RECORD_TIME_CMD : HardwareCommandBase
    {
        protected override sealed void SendMessage()
        {
            Message.Send<RSP_RECORD_TIME_CMD>(this);
        }

    }
}
