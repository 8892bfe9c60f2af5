/*
 * Defines an empty request and a response whose SendMessage is sealed, so subclasses cannot
 * replace the Message.Send call for RSP_LIST_IMAGE_ROTATION_CMD.
 */
using CoreFramework;
namespace HardwareInterface
{
    public class REQ_LIST_IMAGE_ROTATION_CMD : HardwareCommandBase
    {

    }
    public class RSP_LIST_IMAGE_ROTATION_CMD : HardwareCommandBase
    {

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_LIST_IMAGE_ROTATION_CMD>(this);
        }
    }
}
