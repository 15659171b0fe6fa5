/*
 * Checks the WindowUtilities helpers that turn keys into names, modifier flags into check boxes
 * and back, and spaces into a grid of buttons. They work on plain controls, with no form shown and
 * no service running.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using nSpaces.Utilities;
using Xunit;

namespace nSpaces.Tests
{
    public class WindowUtilitiesTests
    {
        [Fact]
        public void KeysThatCannotBeHotkeysGiveAnEmptyName()
        {
            // Lone modifier keys, Delete and Back have no name from either converter.
            foreach (Keys key in new[] { Keys.ShiftKey, Keys.ControlKey, Keys.Menu, Keys.LWin, Keys.Delete, Keys.Back })
            {
                Assert.Equal("", WindowUtilities.convertSpecialKeyCodeToEmpty(key));
                Assert.Equal("", WindowUtilities.convertKeyCodeToString(key));
            }
            Assert.Equal("F5", WindowUtilities.convertSpecialKeyCodeToEmpty(Keys.F5));
            // A named key parses back to the same Keys value.
            Assert.Equal(Keys.F5, (Keys)System.Enum.Parse(typeof(Keys), WindowUtilities.convertSpecialKeyCodeToEmpty(Keys.F5)));
        }

        [Fact]
        public void ModifierBoxesAndFlagsGoBothWays()
        {
            CheckBox alt = new CheckBox(), ctrl = new CheckBox(), shift = new CheckBox(), win = new CheckBox();
            // Flag 6 checks Ctrl and Shift.
            WindowUtilities.setModifiersCheckBox(6, alt, ctrl, shift, win);
            Assert.Equal(new[] { false, true, true, false }, new[] { alt.Checked, ctrl.Checked, shift.Checked, win.Checked });
            win.Checked = true;
            ctrl.Checked = false;
            // Shift and Win now give 12, so Shift is 4 and Win is 8; with 6 meaning Ctrl+Shift,
            // Ctrl is 2.
            Assert.Equal(12, WindowUtilities.setModifiers(alt, ctrl, shift, win));
        }

        [Fact]
        public void SpaceLayoutPutsOneNumberedButtonPerSpaceInItsGrid()
        {
            Panel panel = new Panel();
            SpaceLayout first = new SpaceLayout(1, 1, new[] { "old" }, new[] { "old" }, new Image[1], new[] { false });
            // A first layout on the same panel; the second call must replace its button.
            WindowUtilities.setSpaceLayout(first, panel, (s, e) => { }, (s, e) => { }, (s, e) => { }, 10, 0, false);
            // Three spaces in a 2×2 grid, so the third wraps onto the second row.
            SpaceLayout layout = new SpaceLayout(2, 2, new[] { "Default", "Space 2", "Space 3" }, new[] { "a", "b", "c" }, new Image[3], new[] { false, true, false });
            layout.ThumbnailWidth = 100;
            layout.ThumbnailHeight = 50;
            WindowUtilities.setSpaceLayout(layout, panel, (s, e) => { }, (s, e) => { }, (s, e) => { }, 10, 0, false);

            Button[] boxes = panel.Controls.OfType<Button>().ToArray();
            Assert.Equal(new[] { "Default", "Space 2", "Space 3" }, boxes.Select(b => b.Name));
            Assert.Equal(new[] { "1", "2", "3" }, boxes.Select(b => b.Text));
            Assert.Equal(boxes[0].Top, boxes[1].Top);
            Assert.Equal(boxes[0].Left, boxes[2].Left);
            Assert.True(boxes[2].Top > boxes[0].Bottom);
            // Each cell is the thumbnail plus the 10 gap: 10 + 2×(100+10) = 230 wide and 10 +
            // 2×(50+10) = 140 high.
            Assert.Equal(10 + 2 * 110, layout.Width);
            Assert.Equal(10 + 2 * 60, layout.Height);
        }
    }
}
