/*
 * Checks how Program.init loads Setting and Spaces: the defaults written on a first run, saved
 * changes read back in index order, and MyHotkey's text for its modifier flags. Each test makes
 * its own fresh data folder before calling init.
 */
using System.Linq;
using System.Windows.Forms;
using BS_Hotkey_Hook_Service;
using nSpaces.Utilities;
using Xunit;

namespace nSpaces.Tests
{
    public class SettingAndSpacesTests
    {
        [Fact]
        public void FirstRunTakesTheDefaultsAndSavesThem()
        {
            TestEnvironment.useFreshDataFolder();
            Program.init();
            Setting setting = Setting.getInstance();

            // The defaults are Win+S for the switcher, Ctrl+Shift+Left and Ctrl+Shift+Right for
            // previous and next, and two switcher rows.
            Assert.Equal(new MyHotkey(Keys.S, 8), setting.HotkeyOfSwitcher);
            Assert.Equal(new MyHotkey(Keys.Left, 6), setting.HotkeyOfShowPreWin);
            Assert.Equal(new MyHotkey(Keys.Right, 6), setting.HotkeyOfShowNextWin);
            Assert.Equal(2, setting.SwitcherRows);
            Assert.True(FileUtilities.isFileExist(FileUtilities.getSettingFilePath()));
            Assert.Equal(new[] { "Default", "Space 2", "Space 3", "Space 4" }, Spaces.getInstance().Select(s => s.name));
            // A first run leaves four .xml files in the local data folder.
            Assert.Equal(4, FileUtilities.getFiles(FileUtilities.getLocalDataPath(), "*.xml").Length);
        }

        [Fact]
        public void SavedChangesAreReadBackAndSpacesComeInIndexOrder()
        {
            TestEnvironment.useFreshDataFolder();
            Program.init();
            Setting setting = Setting.getInstance();
            setting.HotkeyOfSwitcher = new MyHotkey(Keys.F9, 1);
            // Saved as null; reading it back gives an empty MyHotkey, not null.
            setting.HotkeyOfShowNextWin = null;
            setting.save();
            Space last = Spaces.getInstance().Last.Value;
            // Index 0 puts Space 4 first when the spaces are read back, and the others keep their
            // order.
            last.Index = 0;
            last.save();

            Program.init();

            Assert.Equal(new MyHotkey(Keys.F9, 1), Setting.getInstance().HotkeyOfSwitcher);
            // A hotkey the file leaves out has no key.
            Assert.Equal(new MyHotkey(), Setting.getInstance().HotkeyOfShowNextWin);
            Assert.Equal(new MyHotkey(Keys.Left, 6), Setting.getInstance().HotkeyOfShowPreWin);
            Assert.Equal(new[] { "Space 4", "Default", "Space 2", "Space 3" }, Spaces.getInstance().Select(s => s.name));
        }

        [Fact]
        public void HotkeyTextNamesItsModifierFlags()
        {
            // The flags are named as follows: 1 is Alt, 6 is Ctrl+Shift, 8 is Win.
            Assert.Equal("Ctrl+Shift+Left", new MyHotkey(Keys.Left, 6).ToString());
            Assert.Equal("Win+S", new MyHotkey(Keys.S, 8).ToString());
            Assert.Equal("Alt+F4", new MyHotkey(Keys.F4, 1).ToString());
        }
    }
}
