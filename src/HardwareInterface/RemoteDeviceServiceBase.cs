/*
 * Maps the program's device-neutral commands (ENUM_COMMAND_DEF) to one device type's raw command
 * codes and routes traffic both ways. A subclass stages pairs with AddPair in InitMapCmd2Raw.
 * FillEnumRawDic turns them into a one-to-many map from command to raw codes and a reverse map
 * that keeps the first command seen for each raw code. RegisterAllCmdClass then uses reflection to
 * create one HardwareCommandBase handler per mapped command. Send asks that handler for one
 * payload per raw code, and ProcessPackage passes an incoming raw code's data to the handler's
 * ProcessRsp.
 */
using CoreFramework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Ookii.Dialogs;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Security.Policy;
using UnityEngine.Networking;
using UnityEngine;

namespace HardwareInterface
{
    //drived by device service - static project
    public class RemoteDeviceServiceBase<RawCmdType, RawIOMsgType> : RemoteServiceInterface
    where RawCmdType : struct, IConvertible
    {
        public class TempPair
        {
            public ENUM_COMMAND_DEF _EnumCmd;
            public RawCmdType _RawCmd;
            public TempPair(ENUM_COMMAND_DEF e, RawCmdType r)
            {
                _EnumCmd = e;
                _RawCmd = r;
            }
        }
        /// <summary>
        /// Staging list filled by AddPair, read only by FillEnumRawDic and emptied by Deinit.
        /// </summary>
        private List<TempPair> _TempPairList = new List<TempPair>();
        public class RawCommandCollection
        {
            public void Add(RawCmdType r)
            {
                _RawCommandList.Add(r);
            }
            public List<RawCmdType> _RawCommandList = new List<RawCmdType>();
        }

        /// <summary>
        /// One command can map to several raw codes, and Send sends each in turn.
        /// </summary>
        public Dictionary<ENUM_COMMAND_DEF, RawCommandCollection> Cmd2RawDic = new Dictionary<ENUM_COMMAND_DEF, RawCommandCollection>();
        /// <summary>
        /// Reverse map for incoming packages; the first pairing added for a raw code wins.
        /// </summary>
        public Dictionary<RawCmdType, ENUM_COMMAND_DEF> Raw2CmdDic = new Dictionary<RawCmdType, ENUM_COMMAND_DEF>();
        /// <summary>
        /// Holds one handler per command. A command appears here only if it also has a raw mapping,
        /// because RegisterOneAction checks Cmd2RawDic first.
        /// </summary>
        public Dictionary<ENUM_COMMAND_DEF, HardwareCommandBase> Def2CmdDic = new Dictionary<ENUM_COMMAND_DEF, HardwareCommandBase>();
        public Dictionary<HardwareCommandBase, ENUM_COMMAND_DEF> Cmd2DefDic = new Dictionary<HardwareCommandBase, ENUM_COMMAND_DEF>();
        protected void AddPair(ENUM_COMMAND_DEF e, RawCmdType r)
        {
            _TempPairList.Add(new TempPair(e, r));
        }

        public override bool ContainsCmd(ENUM_COMMAND_DEF e)
        {
            if(Cmd2RawDic.ContainsKey(e))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Must run once per Init: it walks the whole staging list, so a second run over the same
        /// list would add each raw code to its collection again.
        /// </summary>
        protected void FillEnumRawDic()
        {
            for (int i = 0; i < _TempPairList.Count; i++)
            {
                TempPair p = _TempPairList[i];
                if (Cmd2RawDic.ContainsKey(p._EnumCmd))
                {
                    Cmd2RawDic[p._EnumCmd].Add(p._RawCmd);
                }
                else
                {
                    RawCommandCollection collection = new RawCommandCollection();
                    collection.Add(p._RawCmd);
                    Cmd2RawDic.Add(p._EnumCmd, collection);
                }
                if (!Raw2CmdDic.ContainsKey(p._RawCmd))
                {
                    Raw2CmdDic.Add(p._RawCmd, p._EnumCmd);
                }
            }
        }

        /// <summary>
        /// The base mapping pairs NONE with the default value of RawCmdType. An override that adds
        /// its own pairs needs FillEnumRawDic to run after them.
        /// </summary>
        protected virtual void InitMapCmd2Raw()
        {
            //Map
            RawCmdType invalidRawCmd = new RawCmdType();
            AddPair(ENUM_COMMAND_DEF.NONE, invalidRawCmd);
            //Fill
            FillEnumRawDic();
        }

        protected virtual void RegisterAllCmdClass()
        {
            List<Type> typelist = new List<Type>();

            // Only types in the executing assembly are searched.
            Type[] types = Assembly.GetExecutingAssembly().GetTypes();
            foreach (Type vartype in types)
            {
                // Keeps strict subclasses of HardwareCommandBase, skipping the type whose name
                // reads NetworkCommand`1[T], and then only those whose name IsCurrentDeviceCmd
                // ties to this device.
                if (IsSubClassOf(vartype, typeof(HardwareCommandBase)) && vartype.ToString() != "NetworkCommand`1[T]")
                {
                    if (IsCurrentDeviceCmd(vartype.ToString(), _DeviceManifacture))
                    {
                        typelist.Add(vartype);
                    }
                }
            }

            foreach (Type vartype in typelist)
            {
                // A command that already has a handler is not registered again.
                if (!Def2CmdDic.ContainsKey(HardwareCommandBase.GetEnumCmdTypeName(vartype.ToString())))
                {
                    RegisterOneAction(vartype);
                }
            }
        }

        protected bool IsCurrentDeviceCmd(string typeName, string devicename)
        {
            // Requires exactly three dot-separated parts with the device name in the middle.
            // A.B.Cmd matches device B, while A.Cmd and A.B.C.Cmd do not.
            string[] names = typeName.Split('.');
            if (names.Length == 3 && names[1] == devicename)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected bool IsSubClassOf(Type type, Type baseType)
        {
            // Walks the BaseType chain, so neither the base type itself nor any interface counts.
            Type bType = type.BaseType;
            while (bType != null)
            {
                if (bType.Equals(baseType))
                {
                    return true;
                }
                bType = bType.BaseType;
            }
            return false;
        }

        public override void Init()
        {
            base.Init();
            // Order matters: handlers are created only for commands already in Cmd2RawDic, so the
            // maps must be filled before RegisterAllCmdClass runs.
            InitMapCmd2Raw();
            RegisterAllCmdClass();
            InitConfig();
            InitDecoder();

            StartCoroutine(SendInitComplete());
        }

        public override void Deinit()
        {
            // Clearing the staging list as well lets a later Init rebuild every map without
            // duplicates.
            _TempPairList.Clear();
            Cmd2RawDic.Clear();
            Raw2CmdDic.Clear();
            Def2CmdDic.Clear();
            Cmd2DefDic.Clear();
            DecoderManager.Instance.Deinit();
            base.Deinit();
        }

        IEnumerator SendInitComplete()
        {
            // Waiting for the end of the frame holds back N2C_SERVICE_INIT_COMPLETE until Init has
            // returned and the rest of the frame's work has run.
            yield return new WaitForEndOfFrame();
            Simple_Msg.Send<N2C_SERVICE_INIT_COMPLETE>();
        }

        protected virtual void Update()
        {
        }

        void OnDestroy()
        {
            Cmd2RawDic.Clear();
            Raw2CmdDic.Clear();
            Raw2CmdDic.Clear();
            UnregisterCallbackAction();
        }

        protected void RegisterOneAction(Type cmdType)
        {
            ENUM_COMMAND_DEF enumName = HardwareCommandBase.GetEnumCmdTypeName(cmdType.ToString());
            if (Cmd2RawDic.ContainsKey(enumName))
            {
                // Activator.CreateInstance needs a public parameterless constructor. One shared
                // instance serves both Send and ProcessPackage for this command.
                HardwareCommandBase cmdbin = (HardwareCommandBase)Activator.CreateInstance(cmdType);
                if (!Def2CmdDic.ContainsKey(enumName))
                {
                    Def2CmdDic.Add(enumName, cmdbin);
                }
                if (!Cmd2DefDic.ContainsKey(cmdbin))
                {
                    Cmd2DefDic.Add(cmdbin, enumName);
                }
            }
        }

        public override T GetCmd<T>()
        {
            // Maps T's type name to its command, so the lookup finds the instance registered for
            // that class. When none is registered the result is default(T), which is null for
            // reference types.
            ENUM_COMMAND_DEF name = HardwareCommandBase.GetEnumCmdTypeName(typeof(T).ToString());
            if (Def2CmdDic.ContainsKey(name))
            {
                return (T)Def2CmdDic[name];
            }
            else
            {
                Debug.LogFormat("GetCMD not match：{0}", name);
                return default(T);
            }
        }

        public override ENUM_COMMAND_DEF GetCmdByDefCmdString(string s)
        {
            try
            {
                // Parsing ignores case, and any parse failure is logged and gives NONE.
                return (ENUM_COMMAND_DEF)Enum.Parse(typeof(ENUM_COMMAND_DEF), s, true);
            }
            catch (Exception e)
            {
                ATrace.Log("RemoteDeviceService GetCmdByRawCmdString Parse Error" + e.ToString());
            }
            return ENUM_COMMAND_DEF.NONE;
        }

        public override ENUM_COMMAND_DEF GetCmdByRawCmdString(string s)
        {
            try
            {
                // A raw name that does not parse, or parses but has no mapping, yields NONE.
                RawCmdType t = (RawCmdType)Enum.Parse(typeof(RawCmdType), s, true);
                if (Raw2CmdDic.ContainsKey(t))
                {
                    return Raw2CmdDic[t];
                }
            }
            catch (Exception e)
            {
                ATrace.Log("RemoteDeviceService GetCmdByRawCmdString Parse Error" + e.ToString());
            }
            return ENUM_COMMAND_DEF.NONE;
        }

        public void UnregisterCallbackAction()
        {
            Def2CmdDic.Clear();
            Cmd2DefDic.Clear();
        }

        public override void Send(ENUM_COMMAND_DEF cmd, params object[] inputparams)
        {
            base.Send(cmd, inputparams);
            // Indexing Cmd2RawDic[cmd] works here because a handler is registered only for a
            // command that has raw codes. A null payload from CreateMsg skips that raw code.
            if (Def2CmdDic.ContainsKey(cmd))
            {
                HardwareCommandBase cmdBase = Def2CmdDic[cmd];
                foreach (RawCmdType raw in Cmd2RawDic[cmd]._RawCommandList)
                {
                    object sendData = cmdBase.CreateMsg(raw, inputparams);
                    if (sendData != null)
                    {
                        Send(sendData);
                    }
                }
            }
        }
        /// <summary>
        /// Empty here; a transport override receives each payload the command Send builds.
        /// </summary>
        public virtual void Send(object data)
        {
        }
        protected void ProcessPackage(RawCmdType rawMsg, object data)
        {
            if (Raw2CmdDic.ContainsKey(rawMsg))
            {
                ENUM_COMMAND_DEF cmd = Raw2CmdDic[rawMsg];
                // Assumes the mapped command has a handler; if none was registered, the indexer
                // throws KeyNotFoundException.
                Def2CmdDic[cmd].ProcessRsp(data);
            }
            else
            {
                Debug.LogFormat("processPackage type not register:{0}", rawMsg);
            }
        }

        /// <summary>
        /// Decodes the bytes as UTF-8 and trims NUL characters from both ends, so {0x41, 0x42, 0,
        /// 0} becomes AB; NULs in the middle stay.
        /// </summary>
        protected static string ByteToStr(byte[] arrByte)
        {
            //修正byte[]转string不应包含\0的bug
            return System.Text.Encoding.UTF8.GetString(arrByte).Trim('\0');
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, so {0x0A, 0xFF} gives 0AFF and an empty array
        /// gives an empty string.
        /// </summary>
        protected static string ByteToHexStr(byte[] arrByte)
        {
            string s = "";
            for (int i = 0; i < arrByte.Length; i++)
            {
                s += arrByte[i].ToString("X2");
            }
            return s;
        }

        protected static byte[] HexStrToByte(string str)
        {
            // Only a truly empty string throws here; a string of only spaces passes this check and
            // returns an empty array.
            if (str.Length == 0)
                throw new Exception("将16进制字符串转换成字节数组时出错，错误信息：被转换的字符串长度为0。");
            // Spaces are removed after the length check, so 0A FF becomes 0AFF and then {10, 255}.
            // An odd digit count makes the last Substring call throw.
            str = str.Replace(" ", "");
            byte[] bytes = new byte[str.Length / 2];
            for (int i = 0; i < str.Length; i += 2)
                bytes[i / 2] = Convert.ToByte(str.Substring(i, 2), 16);
            return bytes;
        }

    }
}
