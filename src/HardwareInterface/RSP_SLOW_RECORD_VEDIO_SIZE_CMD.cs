/*
 * Pairs an empty request type with a response that publishes itself through Message.Send from a
 * sealed override, typed as its own class.
 */
using CoreFramework;
using UnityEngine;
namespace HardwareInterface
{

    public class REQ_SLOW_RECORD_VEDIO_SIZE_CMD : HardwareCommandBase
    {

    }

    public class RSP_SLOW_RECORD_VEDIO_SIZE_CMD : HardwareCommandBase
    {

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_SLOW_RECORD_VEDIO_SIZE_CMD>(this);
        }
    }
}
