/*
 * Names the channels and message names passed to VLabMsgUtil.
 */
namespace RalvoRo.LabEvent
{
    public enum MsgChannel
    {
        UI,
        UIKnowledgeTree
    }

    public class MsgNames
    {
        public static class UI
        {
            public const string Open = "Open";
        }
    }
}
