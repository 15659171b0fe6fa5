/*
 * Holds one virtual desktop's settings (name, wallpaper with a thumbnail, colour, tag, hotkey and
 * applications) and ties them to a Desktop object and to an XML file in the local data folder.
 * createDesktop or switchDesktop creates or opens the Desktop by name, and launchApplication,
 * launchExplorer and closeDesktop then act on it, so one of the first two must run first. save
 * chooses between delete, update and add from the action flag and whether the file already exists.
 * Launching, saving and exiting lock on the instance, so these sections run one at a time for the
 * same space.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using Onyeyiri;

using nSpaces.Utilities;
using nSpaces;
using nSpaces.Constants;

namespace nSpaces
{
    [Serializable()]
    public class Space : ICloneable
    {
        private string _name = string.Empty;
        private string _wallpaper = string.Empty;
        private List<MyApplication> _applist = new List<MyApplication>();
        /// <summary>
        /// Stored as a packed ARGB int so it serializes as a number; the default is opaque RGB 58,
        /// 110, 165.
        /// </summary>
        private int _color = System.Drawing.Color.FromArgb(58, 110, 165).ToArgb();
        private int _WallpaperStyle = 2;
        private int _TileWallpaper = 0;
        private Tag _tag = new Tag();
        private string _password = string.Empty;
        private MyHotkey _myHotkey = new MyHotkey();

        /// <summary>
        /// Null until createDesktop or showDesktop sets it; the methods below that use it expect it
        /// to be set.
        /// </summary>
        private Desktop _desk = null;
        private System.Drawing.Image _image = null;
        private int _index = 0;

        /// <summary>
        /// Decides what save does; only ACTION_DELETED changes its course.
        /// </summary>
        private int _action = SpaceConstants.ACTION_NONE;

        public Space()
        {
        }

        public string name
        {
            set
            {
                _name = value;
            }
            get
            {
                return _name;
            }
        }

        public string wallpaper
        {
            set
            {
                _wallpaper = value;
                // An empty path leaves any earlier thumbnail in place instead of clearing it.
                if(value.Length > 0)
                    setImage();
            }
            get
            {
                return _wallpaper;
            }
        }

        public List<MyApplication> apps
        {
            set
            {
                _applist = value;
            }
            get
            {
                return _applist;
            }
        }

        public int color
        {
            set
            {
                _color = value;
            }
            get
            {
                return _color;
            }
        }

        public int WallpaperStyle
        {
            set
            {
                _WallpaperStyle = value;
            }
            get
            {
                return _WallpaperStyle;
            }
        }

        public int TileWallpaper
        {
            set
            {
                _TileWallpaper = value;
            }
            get
            {
                return _TileWallpaper;
            }
        }

        public Tag tag
        {
            set
            {
                _tag = value;
            }
            get
            {
                return _tag;
            }
        }

        public string password
        {
            set
            {
                _password = value;
            }
            get
            {
                return _password;
            }
        }

        /// <summary>
        /// Builds the XML by hand. Name and wallpaper go inside CDATA, hotkey and modifiers are
        /// empty elements, the label is the tag's ToString, and each application adds its own XML.
        /// save does not use this method; it goes through XMLUtilities.
        /// </summary>
        public string toXMLString()
        {
            StringBuilder sb = new StringBuilder("<space>");

            sb.Append("<name><![CDATA[")
                .Append(_name)
                .Append("]]></name>")
                .Append("<wallpaper><![CDATA[")
                .Append(_wallpaper)
                .Append("]]></wallpaper>")
                .Append("<color>")
                .Append(_color)
                .Append("</color>")
                .Append("<hotkey>")
                .Append("</hotkey>")
                .Append("<modifiers>")
                .Append("</modifiers>")
                .Append("<label>")
                .Append(_tag)
                .Append("</label>")
                .Append("<apps>");

            foreach (MyApplication app in _applist)
            {
                sb.Append(app.toXMLString());
            }
            sb.Append("</apps></space>");

            return sb.ToString();
        }

        public bool createDesktop()
        {
            // When Desktop.CreateDesktop gives back null, _desk stays null and the method returns
            // false.
            _desk = Desktop.CreateDesktop(_name);            
            if (_desk == null)
            {
                return false;
            }
            return true;
        }

        public bool switchDesktop()
        {
            return showDesktop();
        }

        public bool setDesktopInThread()
        {
            return Desktop.SetCurrent(_desk);
         }

        private bool showDesktop()
        {            
            // Passing _desk by ref lets Desktop.Show replace it with the desktop it shows.
            return Desktop.Show(_name, ref _desk);
        }
        
        private Desktop openDesktop()
        {
            return Desktop.OpenDesktop(_name);          
        }

        public void closeDesktop()
        {
            // Throws if no desktop has been created or shown yet, since _desk is still null.
            _desk.Close();
        }
        
        public bool isDesktopExisted
        {
            get
            {
                return Desktop.Exists(_name);
            }
        }

        public bool isDefaultOne
        {
            get
            {
                // This is a case-sensitive exact match, so "default" does not count as the default
                // desktop.
                return _name.Equals("Default");
            }
        } 

        public Process launchApplication(String path, String args)
        {
            Process p = null;
            // Locking on the instance makes concurrent launches for the same space reach the
            // desktop one at a time.
            lock (this)
            {
                p = _desk.CreateProcess(path, args);
            }
            return p;
        }

        public Process launchExplorer()
        {
            Process p = null;
            lock (this)
            {
                // The Winlogon Shell value under HKLM names the shell this machine runs.
                RegistryUtilities.openSubKeyUnderLocalMachineRoot("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Winlogon", false);
                String explorerPath = RegistryUtilities.getValue("Shell");
                // The comparison ignores case, so "Explorer.EXE" also takes the parameterless
                // Prepare; any other shell path is passed through as given.
                if (explorerPath.ToLower().Equals("explorer.exe"))
                {
                    p = _desk.Prepare();
                } else {
                    p = _desk.Prepare(explorerPath);
                }
                RegistryUtilities.closeSubKeyUnderLocalMachineRoot();
            }
            return p;
        }

        public void exitApplication()
        {
            lock (this)
            {
                // The lock makes the exit wait for any launch or save already running on this
                // space.
                Application.Exit();
            }
        }

        private void setImage()
        {
            // The thumbnail is stretched to the switcher's thumbnail size, so the aspect ratio is
            // not kept. A picture that is gone leaves no thumbnail; the file is released once it
            // is copied.
            System.Drawing.Size s = new System.Drawing.Size(SpaceSwitcherFormConstants.SPACE_THUMBNAIL_WIDTH, SpaceSwitcherFormConstants.SPACE_THUMBNAIL_HEIGHT);
            if (!System.IO.File.Exists(_wallpaper))
            {
                _image = null;
                return;
            }
            using (System.Drawing.Image source = System.Drawing.Bitmap.FromFile(_wallpaper))
            {
                _image = new System.Drawing.Bitmap(source, s);
            }
        }

        public System.Drawing.Image getImage()
        {
            return _image;
        }

        public bool save()
        {
            bool b;

            lock (this)
            {
                // The file is keyed only by name: a space named Work maps to Data\Work.xml.
                String filename = _name + ".xml";
                // A deleted space removes its file. Otherwise an existing file is overwritten by
                // update, and a missing one is written by add.
                if (_action == SpaceConstants.ACTION_DELETED)
                {
                    b = delete();
                }
                else if (FileUtilities.isFileExist(FileUtilities.getLocalDataPath() + "\\" + filename))
                {
                    b = update();
                }
                else
                {
                    b = add();
                }
            }
            return b;
        }

        public bool add()
        {
            // Serializes through XMLUtilities rather than the toXMLString method above.
            String xml = XMLUtilities.toXMLString(this);
            return FileUtilities.create(xml,
                FileUtilities.getLocalDataPath() + "\\" + _name + ".xml");
        }

        public bool update()
        {
            String xml = XMLUtilities.toXMLString(this);
            return FileUtilities.update(xml,
                FileUtilities.getLocalDataPath() + "\\" + _name + ".xml");
        }

        public bool delete()
        {
            // Returns true even when the file was already gone, because the delete helper does not
            // fail on a missing file.
            return FileUtilities.delete(FileUtilities.getLocalDataPath() + "\\" + _name + ".xml");
        }

        public int Index
        {
            set
            {
                // toXMLString does not write this value.
                _index = value;
            }
            get
            {
                return _index;
            }
        }

        public MyHotkey HotKey
        {
            set
            {
                _myHotkey = value;
            }
            get
            {
                return _myHotkey;
            }
        }

        public int action
        {
            set
            {
                _action = value;
            }
            get
            {
                return _action;
            }
        }

        public object Clone()
        {
            // The apps list is shared by reference, so edits through the clone change the
            // original's list. The password and the Desktop are not copied, so the clone has an
            // empty password and no desktop until one is created or shown.
            Space newSpace = new Space();
            newSpace.HotKey = this.HotKey;
            newSpace.name = this.name;
            newSpace.Index = this.Index;
            newSpace.action = this.action;
            newSpace.apps = this.apps;
            newSpace.color = this.color;
            newSpace.tag = this.tag;
            newSpace.TileWallpaper = this.TileWallpaper;
            // A non-empty path reloads the thumbnail from disk here; a file that is gone leaves
            // the copy without one.
            newSpace.wallpaper = this.wallpaper;
            newSpace.WallpaperStyle = this.WallpaperStyle;

            return newSpace;
        }
    }
}
