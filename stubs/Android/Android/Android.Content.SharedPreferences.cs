// Stand-in for Android's shared preferences (Context.GetSharedPreferences): each set is kept, as on
// Android, in shared_prefs/NAME.xml of the data folder, with typed entries in a <map>.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        void Apply();
    }

    public abstract partial class Context
    {
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return new SharedPreferences(Path.Combine(AppFolders.Root, "shared_prefs", name + ".xml"));
        }
    }

    internal sealed class SharedPreferences : ISharedPreferences
    {
        private static readonly object fileLock = new object();
        private readonly string path;

        internal SharedPreferences(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Each getter looks only at entries of its own type, so a key stored as an int gives
        /// defValue to GetString here; Android throws ClassCastException in that case.
        /// </summary>
        public string GetString(string key, string defValue)
        {
            return Entry("string", key)?.Value ?? defValue;
        }

        public bool GetBoolean(string key, bool defValue)
        {
            string value = Entry("boolean", key)?.Attribute("value")?.Value;
            return value == null ? defValue : bool.Parse(value);
        }

        public int GetInt(string key, int defValue)
        {
            string value = Entry("int", key)?.Attribute("value")?.Value;
            return value == null ? defValue : int.Parse(value);
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        private XElement Load()
        {
            return File.Exists(path) ? XElement.Load(path) : new XElement("map");
        }

        private XElement Entry(string type, string key)
        {
            lock (fileLock)
            {
                return Load().Elements(type).FirstOrDefault(entry => (string)entry.Attribute("name") == key);
            }
        }

        /// <summary>
        /// Collects the changes; Apply writes them (a null string removes the entry).
        /// </summary>
        private sealed class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences preferences;
            private readonly Dictionary<string, XElement> changes = new Dictionary<string, XElement>();

            internal Editor(SharedPreferences preferences)
            {
                this.preferences = preferences;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                changes[key] = value == null ? null : new XElement("string", new XAttribute("name", key), value);
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                changes[key] = new XElement("boolean", new XAttribute("name", key), new XAttribute("value", value ? "true" : "false"));
                return this;
            }

            public ISharedPreferencesEditor PutInt(string key, int value)
            {
                changes[key] = new XElement("int", new XAttribute("name", key), new XAttribute("value", value));
                return this;
            }

            /// <summary>
            /// The file is written before Apply returns. On Android, apply changes the in-memory
            /// values at once and writes the file in the background; here every read loads the file
            /// again.
            /// </summary>
            public void Apply()
            {
                lock (fileLock)
                {
                    XElement map = preferences.Load();
                    foreach (var change in changes)
                    {
                        map.Elements().Where(entry => (string)entry.Attribute("name") == change.Key).Remove();
                        if (change.Value != null)
                        {
                            map.Add(change.Value);
                        }
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(preferences.path));
                    map.Save(preferences.path);
                }
            }
        }
    }
}
