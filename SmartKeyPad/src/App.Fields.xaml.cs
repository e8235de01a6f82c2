/*
 * Declares static fields of the partial App class: a shared master page reference, two shared
 * object instances and the style resource dictionary.
 */
using SmartKeyPad.ViewModel;
using SmartKeyPad.Model;
using SmartKeyPad.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad
{
    public partial class App : Application
    {

       
        /// <summary>
        /// Static, so one reference serves the whole app; it is null until assigned.
        /// </summary>
        public static BurgerMenuMasterPage BurgerMenuMasterPage = null;
        /// <summary>
        /// Created once when the App type initializes.
        /// </summary>
        static object LoadTransferListLock = new object();
        private static object obj = new object();

        /// <summary>
        /// The resource dictionary InitializeComponent builds.
        /// </summary>
        private ResourceDictionary LableStyle;
       
    }
}
