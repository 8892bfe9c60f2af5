/*
 * Defines request and response types for starting and stopping the net record preview and the
 * video stream. None of the four responses carries fields; each only overrides SendMessage, sealed
 * so subclasses cannot replace it, to pass itself to Message.Send with its own class as the type
 * argument. Since every response has a distinct type, a start message and a stop message are sent
 * under different type arguments.
 */
using CoreFramework;

namespace HardwareInterface
{
    public class REQ_START_NET_RECORD_PREVIEW_CMD : HardwareCommandBase
    {

    }
    public class RSP_START_NET_RECORD_PREVIEW_CMD : HardwareCommandBase
    {
        protected override sealed void SendMessage()
        {
            Message.Send<RSP_START_NET_RECORD_PREVIEW_CMD>(this);
        }

    }
    public class REQ_START_VIDEO_STREAM_CMD : HardwareCommandBase
    {

    }
    public class RSP_START_VIDEO_STREAM_CMD : HardwareCommandBase
    {
        protected override sealed void SendMessage()
        {
            Message.Send<RSP_START_VIDEO_STREAM_CMD>(this);
        }

    }
    public class REQ_STOP_NET_RECORD_PREVIEW_CMD : HardwareCommandBase
    {

    }
    public class RSP_STOP_NET_RECORD_PREVIEW_CMD : HardwareCommandBase
    {
        protected override sealed void SendMessage()
        {
            Message.Send<RSP_STOP_NET_RECORD_PREVIEW_CMD>(this);
        }

    }
    public class REQ_STOP_VIDEO_STREAM_CMD : HardwareCommandBase
    {

    }
    public class RSP_STOP_VIDEO_STREAM_CMD : HardwareCommandBase
    {
        protected override sealed void SendMessage()
        {
            Message.Send<RSP_STOP_VIDEO_STREAM_CMD>(this);
        }

    }
}
