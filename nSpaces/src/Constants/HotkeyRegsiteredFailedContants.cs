/*
 * Four string codes, one per hotkey purpose; the private constructor keeps the class from being
 * instantiated.
 */
namespace nSpaces.Constants {
	public class HotkeyRegsiteredFailedContants {
		public const string HOTKEY_FOR_SWITCHER = "1000";
		public const string HOTKEY_FOR_PREVIOUS_SPACE = "1001";
		public const string HOTKEY_FOR_NEXT_SPACE = "1002";
		public const string HOTKEY_FOR_SPACE = "1003";

		HotkeyRegsiteredFailedContants() {}
	}
}
