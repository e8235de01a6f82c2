/*
 * Hosts two grouped file lists, local and downloaded, bound to a TransferViewModel. The
 * constructor creates the view model with the page's Navigation and makes it the binding context.
 * The template loaders supply the lists' header and item cells, item cells fade in when they
 * appear, and the hardware back press is intercepted.
 */
using System;
using Xamarin.Forms;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;

namespace SmartKeyPad.UI
{
    [Xamarin.Forms.Xaml.XamlFilePath("PresentationLayer\\View\\TransferPage.xaml")]
    public partial class TransferPage : ContentPage
    {
        private TransferViewModel viewModel;
        public TransferPage()
        {
            InitializeComponent();
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.Padding = ApplicationUtility.PaddingMargin;
            }
            // The view model is created after InitializeComponent and assigned as BindingContext,
            // so the XAML bindings resolve against it.
            viewModel = new TransferViewModel(Navigation);
            this.BindingContext = viewModel;
            NavigationPage.SetHasNavigationBar(this, false);
        }
        private async void OnLocalAdditionalListAppearing(object sender, EventArgs args)
        {
            ViewCell c = (ViewCell)sender;
            if (c != null)
            {
                // Opacity is reset to 0 first so FadeTo animates from invisible to fully visible
                // over 1000 ms; a null sender is skipped.
                c.View.Opacity = 0;
                await c.View.FadeTo(1, 1000);
            }
        }
        private async void OnDownloadAdditionalListAppearing(object sender, EventArgs args)
        {
            ViewCell c = (ViewCell)sender;
            if (c != null)
            {
                c.View.Opacity = 0;
                await c.View.FadeTo(1, 1000);
            }
        }
        /// <summary>
        /// The templates of the two file lists: a file's row as group header, its details as the
        /// group's item.
        /// </summary>
        private object LoadLocalFileGroupHeaderTemplate()
        {
            // Both lists share one header builder, differing only in the list and the two command
            // names passed.
            return CreateLocalFileCell(listViewLocalFiles, "SelectLocalItemCommand", "LoadItemsCommand");
        }

        private object LoadLocalFileItemTemplate()
        {
            // Each call builds a new AdditionalListTemplate holding this page.
            return new AdditionalListTemplate(this).LoadDataTemplate();
        }

        private object LoadDownloadedFileGroupHeaderTemplate()
        {
            return CreateLocalFileCell(listViewDownloadedFiles, "SelectDownloadedItemCommand", "LoadDownloadedItemsCommand");
        }

        private object LoadDownloadedFileItemTemplate()
        {
            return LoadDownloadAdditionalCell();
        }

        /// <summary>
        /// Builds the detail cells of the local file list for this page.
        /// </summary>
        private sealed partial class AdditionalListTemplate
        {
            private readonly TransferPage root;

            public AdditionalListTemplate(TransferPage root)
            {
                this.root = root;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                CommonUtility.OnAlertYesNoClicked(null, null);
            });
            // Returning true consumes the press so the page is not popped; the alert call is
            // queued on the main thread with null sender and args.
            return true;
        }
    }
}
