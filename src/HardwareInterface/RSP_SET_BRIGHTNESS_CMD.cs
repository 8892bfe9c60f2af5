/*
 * Pairs an empty request type with a response carrying a _Success flag, which defaults to false
 * and is published through Message.Send.
 */
using CoreFramework;
using UnityEngine;
namespace HardwareInterface
{
    public class REQ_SET_BRIGHTNESS_CMD : HardwareCommandBase
    {

    }
    public class RSP_SET_BRIGHTNESS_CMD : HardwareCommandBase
    {
        public bool _Success;

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_SET_BRIGHTNESS_CMD>(this);
        }
    }
}
