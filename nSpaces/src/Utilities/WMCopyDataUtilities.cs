using System.Text;

namespace nSpaces.Utilities
{
    /// <summary>
    /// Static-only holder of message tags and wrappers; the private constructor below keeps it from
    /// being instantiated.
    /// </summary>
    class WMCopyDataUtilities
    {
        #region Received Message Tags, these constants define the message tags that appear in the lpTag field of the COPYDATASTRUCT

        public const string SHOW_WINDOWS_SPACE_SWITCHER = "bs_sess";

        public const string SHOW_WINDOWS_SPACE_PREVIEW = "bs_swsp";

        public const string SHOW_SPACE = "bs_ss";

        public const string BS_SERVICE_LOADED = "bs_bsl";

        public const string PROCESS_HANDLER = "PROCESS";

        public const string APP_EXIT = "EXIT";
        #endregion

        #region These tags define the tag we will receive when hotkey updated
        /// <summary>
        /// Tags sent to ask for a hotkey to be registered; each has an unreg_ counterpart below.
        /// </summary>
        public const string REGISTER_SWITCHER_HOTKEY = "reg_switcher_hotkey";
        public const string REGISTER_PREV_HOTKEY = "reg_pre_hotkey";
        public const string REGISTER_NEXT_HOTKEY = "reg_next_hotkey";
        public const string REGISTER_SPACE_HOTKEY = "reg_space_hotkey";
        #endregion

        #region These constants can only be received in the lParam part when we send a proper updateHotkeys
        /// <summary>
        /// The space tag value reads "hokey", not "hotkey"; both sides must use this exact string
        /// or the tag will not match.
        /// </summary>
        public const string UNREGISTER_SPACE_HOTKEY = "unreg_space_hokey";
        public const string UNREGISTER_SWITCHER_HOTKEY = "unreg_switcher_hotkey";
        public const string UNREGISTER_PREV_HOTKEY = "unreg_prev_hotkey";
        public const string UNREGISTER_NEXT_HOTKEY = "unreg_next_hotkey";
        #endregion

        #region These tags are defined for the updating request we are going to send
        public const string CHANGE_WALLPAPER = "change_wallpaper"; //all you need to do is to send the directory absolute path.
        
        /// <summary>
        /// Colour data is a string of 0x followed by the ARGB hex digits, not a number.
        /// </summary>
        public const string CHANGE_COLOR = "change_color"; //directly send it as 0x + argb

        /// <summary>
        /// Send with an empty data string; the tag alone carries the request.
        /// </summary>
        public const string REMOVE_WALLPAPER = "remove_wallpaper"; //no data needed

        public const string LAUNCH_APPLICATION = "launch_app"; //all you need to do is to send the application's absolute path.

        public const string SHOW_TAG_ON_DESKTOP = "bs_stod"; // For tag-name on desktop
        public const string SPACE_NAME = "space_name"; // For tag-name on desktop
        public const string CHECK_SPACE_HOTKEY = "check_space_key";
        public const string CHECK_APP_HOTKEY = "check_app_key";
        #endregion

        private WMCopyDataUtilities()
        {

        }

        #region Wrapper methods around the native methods, use these methods instead of using the native ones
        /// <summary>
        /// This is the wrapper around the native WmCpyDta_SendMessage_sTagData.
        /// You can directly pass in the strings without converting to StringBuilder
        /// </summary>
        /// <param name="hReceiver">handler of the receiver window.</param>
        /// <param name="hSender">handler of the sender window.</param>
        /// <param name="_strTag">The message tag to send</param>
        /// <param name="_strData">The message data to send.</param>
        public static int sendMessage(int hReceiver, int hSender, string _strTag, string _strData)
        {
            //just in case, if there exists string not pure ASCII.
            WinAPIUtilities.WmCpyDta_SetEncrypt('d');

            // Returns the native call's result unchanged; this wrapper adds only the encryption
            // mode set above, which is reapplied on every send.
            return WinAPIUtilities.WmCpyDta_SendMessage_sTagData(hReceiver, hSender, _strTag, _strData);
        }

        /// <param name="hReceiver">hWND of receiver</param>
        /// <param name="hSender">hWND of sender. nSpaces here will be 0</param>
        /// <param name="lParam">the lParam wParam in wndprocess</param>
        /// <returns>Whether the COPYDATASTRUCT was parsed into lpTag and lpData.</returns>
        public static bool getMessage(int hReceiver, int hSender, int lParam, StringBuilder lpTag, StringBuilder lpData)
        {
            //just in case, if there exists string not pure ASCII.
            WinAPIUtilities.WmCpyDta_SetEncrypt('d');
            // The message id is reset to the base default on every read, so a receive always
            // parses against that id whatever was set before.
            WinAPIUtilities.WmCpyDta_SetMessageId(WinAPIUtilities.WmCpyDta_BaseDefaultMsgId());

            // The tag and data are written into the caller's StringBuilders, which must be
            // allocated with enough capacity before the call.
            return WinAPIUtilities.WmCpyDta_GetMessage_sTagData(hReceiver, hSender, lParam, lpTag, lpData);
        }
        #endregion
    }
}
