using System;
using System.Collections.Generic;
using System.Linq;
using Onyeyiri;
using BS_Hotkey_Hook_Service;
using nSpaces.Utilities;

namespace nSpaces
{
    /// <summary>
    /// All spaces, in Index order; each is kept as one XML file in the local data folder.
    /// </summary>
    public class Spaces : LinkedList<Space>, ICloneable
    {
        private static Spaces _instance = null;

        public static Spaces getInstance()
        {
            if (_instance == null)
            {
                _instance = new Spaces();
            }
            return _instance;
        }

        /// <summary>
        /// Reads the spaces again. On a first run, with no space file, it makes the space of the
        /// default desktop and SpaceCount - 1 more, and saves them.
        /// </summary>
        public void init()
        {
            Clear();
            string folder = FileUtilities.getLocalDataPath();
            FileUtilities.createFolder(folder);
            List<Space> read = new List<Space>();
            foreach (string file in FileUtilities.getFiles(folder, "*.xml"))
            {
                read.Add((Space)XMLUtilities.toObject(FileUtilities.read(file), new Space()));
            }
            foreach (Space s in read.OrderBy(s => s.Index))
            {
                AddLast(s);
            }
            if (Count == 0)
            {
                Space first = new Space();
                first.Index = 1;
                first.name = Desktop.Default.DesktopName;
                first.tag.name = first.name;
                AddLast(first);
                SpaceUtilities.batchNewSpace(Setting.getInstance().SpaceCount - 1, this);
                foreach (Space s in this)
                {
                    s.save();
                }
            }
        }

        public object Clone()
        {
            Spaces copy = new Spaces();
            foreach (Space s in this)
            {
                copy.AddLast((Space)s.Clone());
            }
            return copy;
        }
    }

    /// <summary>
    /// Spaces taken out in the space settings.
    /// </summary>
    public class RemovedSpaces : LinkedList<Space>
    {
    }

    /// <summary>
    /// The applications a space starts.
    /// </summary>
    public class MyApplications : List<MyApplication>
    {
    }
}
