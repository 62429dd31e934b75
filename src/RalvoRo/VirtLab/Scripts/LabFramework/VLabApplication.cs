/*
 * Holds the app's shared entry points as static fields (the Autofac container, the current game
 * stage and the Lua-side object), along with common settings, resource path constants and message
 * sending. VLabApplicationImpl stands for the Lua side: it keeps the JSON handed to it per GUID
 * and a flag that is set once all elements have loaded. VLabMsgUtil raises its MsgSent event for
 * every message.
 */
using System;
using System.Collections.Generic;
using Autofac;
using RalvoRo.LabEvent;

namespace RalvoRo.LabFramework
{
    public static class DependencyInjection
    {
        public static IContainer Container;
    }

    public interface IVLabCommon
    {
        bool UseLocalResource { get; set; }
        string LabObjStorePath { get; }
    }

    public class VLabCommon : IVLabCommon
    {
        public bool UseLocalResource { get; set; }
        public string LabObjStorePath => "LabObjStore/";
    }

    public static class LabConstants
    {
        public const string PublishStandalone = "_Standalone";
        public const string EleResourceName = "EleResource";
        public const string AssetBundleSuffix = ".ab";
    }

    public static class VLabApplication
    {
        public static IGameStage GameStage;
        public static VLabApplicationImpl ApplicationImpl;
    }

    // The Lua side: the JSON it was handed, by GUID.
    public class VLabApplicationImpl
    {
        public LabObjUnitManager LabObjUnitManager => AppData.LabObjUnitManager;
        public readonly Dictionary<string, string> LuaObjects = new();
        public bool AllElementsLoaded { get; private set; }

        /// <summary>
        /// elementType is ignored, and a second call for the same GUID overwrites its JSON.
        /// </summary>
        public void LabObjectCreateByLua(string guid, string elementType, string json) => LuaObjects[guid] = json;
        public void LabObjectDelByLua(string guid) => LuaObjects.Remove(guid);
        public void LoadAllElementFinish() => AllElementsLoaded = true;
    }

    public static class VLabMsgUtil
    {
        public static event Action<MsgChannel, string, object> MsgSent;

        /// <summary>
        /// With no subscriber the message is dropped.
        /// </summary>
        public static void SendMsgByChannel(MsgChannel channel, string msgName, object data) => MsgSent?.Invoke(channel, msgName, data);
        public static void SendMsgUI(string msgName, object data) => SendMsgByChannel(MsgChannel.UI, msgName, data);
    }
}
