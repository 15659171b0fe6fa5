/*
 * Holds the space switcher window's size, background color, thumbnail grid (one column by two
 * rows), thumbnail size and color, and title as public constants, so other code reads these values
 * by name.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using nSpaces;
using nSpaces.Utilities;

namespace nSpaces.Constants
{
    #region SpaceSwitcherForm's constants
    public class SpaceSwitcherFormConstants
    {
        /// <summary>
        /// Each color is split into separate R, G and B integers. The thumbnail components are
        /// declared in R, B, G order, which does not matter because all three are 28.
        /// </summary>
        public const int FORM_WIDTH = 550,
                         FORM_HEIGHT = 350,
                         FORM_BACKCOLOR_R = 60,
                         FORM_BACKCOLOR_G = 60,
                         FORM_BACKCOLOR_B = 60,
                         SPACE_COLS = 1,
                         SPACE_ROWS = 2,
                         SPACE_THUMBNAIL_WIDTH = 250,
                         SPACE_THUMBNAIL_HEIGHT = 150,
                         SPACE_THUMBNAIL_BACK_COLOR_R = 28,
                         SPACE_THUMBNAIL_BACK_COLOR_B = 28,
                         SPACE_THUMBNAIL_BACK_COLOR_G = 28;
        public const String FORM_TITLE = "Space Switcher";
    }
    #endregion
}
