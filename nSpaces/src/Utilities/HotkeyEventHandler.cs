/**
 * signature for methods that get triggered (notified)
 * when a specific Hotkey is pressed.
 */
namespace nSpaces.Utilities {
	/// <summary>
	/// Called with the hotkey that was pressed, so one handler can serve several hotkeys.
	/// </summary>
	public delegate void HotkeyEventHandler(MyHotkey hotkey);
}
