// Stand-in for the android.content.res types of Mono.Android that the app calls. The assets are the
// files of the app's Assets folder beside the program, the resources those of its Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Graphics;
using Android.Util;

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        private readonly string root;

        internal AssetManager(string root)
        {
            this.root = root;
        }

        /// <summary>
        /// Names of the files and folders in an asset folder; empty when there is none.
        /// </summary>
        public string[] List(string path)
        {
            string folder = System.IO.Path.Combine(root, path);
            return Directory.Exists(folder)
                ? Directory.GetFileSystemEntries(folder).Select(System.IO.Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal).ToArray()
                : new string[0];
        }

        public Stream Open(string fileName)
        {
            return File.OpenRead(System.IO.Path.Combine(root, fileName));
        }
    }

    /// <summary>
    /// The app's resources: the files of the Resources folder beside the program, named by the
    /// constants of the app's Resource class (in the assembly of its activities):
    /// Resource.Layout.NAME is Resources/layout/NAME.xml, Resource.Id.NAME the id of @+id/NAME.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly XNamespace AndroidNamespace = "http://schemas.android.com/apk/res/android";
        private static Type designer;

        public DisplayMetrics DisplayMetrics
        {
            get
            {
                return new DisplayMetrics();
            }
        }

        internal XElement GetLayout(int id)
        {
            string name = Constants("Layout").First(field => (int)field.GetRawConstantValue() == id).Name;
            return XElement.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".xml"));
        }

        /// <summary>
        /// The id of the named resource of the type ("id", "layout"), or 0 when there is none.
        /// </summary>
        internal int GetIdentifier(string name, string type)
        {
            FieldInfo field = Constants(char.ToUpperInvariant(type[0]) + type.Substring(1)).FirstOrDefault(constant => constant.Name == name);
            return field == null ? 0 : (int)field.GetRawConstantValue();
        }

        private static IEnumerable<FieldInfo> Constants(string type)
        {
            designer = designer ?? ActivityThread.CurrentActivity.GetType().Assembly.GetTypes().First(t => t.Name == "Resource" && !t.IsNested);
            return designer.GetNestedType(type)?.GetFields().Where(field => field.IsLiteral) ?? Enumerable.Empty<FieldInfo>();
        }
    }

    public class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(Color color)
        {
            DefaultColor = color;
        }

        internal Color DefaultColor { get; }

        public static ColorStateList ValueOf(Color color)
        {
            return new ColorStateList(color);
        }
    }
}
