/*
 * Defines the UI message name ReadingItemPosReset as a string constant.
 */
namespace RalvoRo.LabEvent
{
    public class MsgNamesEx
    {
        public static class UI
        {
            #region BaseData

            public const string ReadingItemPosReset = "ReadingItemPosReset";

            #endregion
        }
    }
}
