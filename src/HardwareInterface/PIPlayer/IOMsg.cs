/*
 * Wraps a response body: CreateRspMsg ignores the type argument and casts the first extra
 * parameter to a byte array.
 */
using LitJson;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace HardwareInterface.PIPlayer
{
    public class IOMsg
    {
        public byte[] mDataBody;

        public static IOMsg CreateRspMsg(object oIoType, params object[] paras)
        {
            IOMsg msg = new IOMsg();
            msg.mDataBody = (byte[])paras[0];
            return msg;
        }

    }
}
