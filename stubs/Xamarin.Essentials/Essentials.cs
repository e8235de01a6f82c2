// Stand-in for Xamarin.Essentials (the served package has no implementation for this platform):
// the members the app calls. Launcher hands the address to the phone stand-in, which shows it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        private static readonly List<string> opened = new List<string>();

        /// <summary>
        /// Raised with each address the app hands over to another app (dialer, browser).
        /// </summary>
        public static event Action<string> Opened;

        /// <summary>
        /// The addresses handed over so far, oldest first.
        /// </summary>
        public static IReadOnlyList<string> OpenedUris
        {
            get
            {
                lock (opened)
                {
                    return opened.ToArray();
                }
            }
        }

        public static Task<bool> TryOpenAsync(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return Task.FromResult(false);
            }
            lock (opened)
            {
                opened.Add(uri);
            }
            Opened?.Invoke(uri);
            return Task.FromResult(true);
        }
    }

    public static class Platform
    {
        public static void Init(object activity, object bundle)
        {
        }
    }
}
