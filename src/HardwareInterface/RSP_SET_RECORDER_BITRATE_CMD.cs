/*
 * Groups the recorder bitrate, delay time, duration and quality request and response types. Each
 * response publishes itself through Message.Send from a sealed SendMessage override, naming its
 * own class. The delay time response adds a _Success flag and the quality response adds an
 * ECONNTECTSTATE field; the bitrate and duration responses carry no data of their own.
 */
using CoreFramework;
using UnityEngine;
namespace HardwareInterface
{

    public class REQ_SET_RECORDER_BITRATE_CMD : HardwareCommandBase
    {

    }
    public class RSP_SET_RECORDER_BITRATE_CMD : HardwareCommandBase
    {

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_SET_RECORDER_BITRATE_CMD>(this);
        }

    }
    public class REQ_SET_RECORDER_DELAY_TIME_CMD : HardwareCommandBase
    {

    }

    public class RSP_SET_RECORDER_DELAY_TIME_CMD : HardwareCommandBase
    {
        /// <summary>
        /// _Success starts false, the bool default, until other code sets it.
        /// </summary>
        public bool _Success;

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_SET_RECORDER_DELAY_TIME_CMD>(this);
        }
    }
    public class REQ_SET_RECORDER_DURATION_CMD : HardwareCommandBase
    {

    }
    public class RSP_SET_RECORDER_DURATION_CMD : HardwareCommandBase
    {

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_SET_RECORDER_DURATION_CMD>(this);
        }

    }
    public class REQ_SET_RECORDER_QUALITY_CMD : HardwareCommandBase
    {

    }

    public class RSP_SET_RECORDER_QUALITY_CMD : HardwareCommandBase
    {
        /// <summary>
        /// A nested enum, distinct as a type from the identically named enums in other response
        /// classes.
        /// </summary>
        public enum ECONNTECTSTATE
        {
            NUll,
            ECS_SUCCESS,
            ECS_FAILED,
            ECS_OFF_LINE,
            ECS_TIMEOUT_RECONNECT_RESP,
            GET_IQPARAM_RESP,
        }

        /// <summary>
        /// Starts as NUll, the enum's first member with value 0.
        /// </summary>
        public ECONNTECTSTATE _State;

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_SET_RECORDER_QUALITY_CMD>(this);
        }
    }
}
