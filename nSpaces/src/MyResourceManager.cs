/*
 * Shares one lazily built ResourceManager that looks up localized strings in the embedded
 * "resText" resources under a settable root namespace. When the requested culture's resources are
 * missing, the lookup falls back to en-US. releaseAllResources drops the manager, so the next
 * getString rebuilds it with whatever namespace was last passed to getInstance.
 */
using System.Globalization;
using System.Resources;
using System.Reflection;

namespace nSpaces
{
    class MyResourceManager
    {
        private static MyResourceManager _instance = null;

        private static ResourceManager _rm = null;
        private static string _name_space = "nSpaces";       

        private MyResourceManager()
        {           
        }

        public static MyResourceManager getInstance(string NameSpace)
        {
            // Each call overwrites the namespace, but the new value only takes effect when the
            // ResourceManager is next built.
            _name_space = NameSpace;
            if (_instance == null)
            {
                _instance = new MyResourceManager();
            }
            return _instance;
        }

        public string getString(string key, CultureInfo ci)
        {
            if (_rm == null)
            {
                _rm = new ResourceManager(_name_space + ".resText", Assembly.GetExecutingAssembly());
            }
            string str = null;

            try
            {
                str = _rm.GetString(key, ci);
            }
            catch (MissingManifestResourceException)
            {
                // A key that exists in no resource set still comes back as null rather than
                // throwing.
                str = _rm.GetString(key, CultureInfo.GetCultureInfo("en-US"));
            }
            return str;
        }

        public void releaseAllResources()
        {
            if (_rm != null)
            {
                _rm.ReleaseAllResources();
                _rm = null;
            }
        }

    }
}
