// Stand-in for the android.content.res types of Mono.Android that the app calls. The assets are the
// files of the app's Assets folder beside the program.
using System;
using System.IO;
using System.Linq;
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

    public class Resources : Java.Lang.Object
    {
        public DisplayMetrics DisplayMetrics
        {
            get
            {
                return new DisplayMetrics();
            }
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
