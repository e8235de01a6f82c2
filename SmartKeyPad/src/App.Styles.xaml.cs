/*
 * Builds the app's shared resources in code: named colors, per-platform font names, and keyed
 * styles for labels, entries, buttons and separators.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Forms;

namespace SmartKeyPad
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application
    {
        public App()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Derived styles find their base through BaseResourceKey, which is resolved by key when
        /// the style is applied, so RegularLabelStyle can be added after
        /// ParameterRegularLabelStyle.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            LableStyle = resources;
            Resources = resources;

            var blueColor = Color.FromHex("#33B5E5");
            var backgroundColor = Color.FromHex("#DDDDDD");
            var darkGreyColor = Color.FromHex("#555555");
            var blackTextColor = Color.FromHex("#2D2D2D");
            var whiteTextColor = Color.FromHex("#FFFFFF");
            var silverColor = Color.FromHex("#C0C0C0");

            resources.Add("BlueColor", blueColor);
            resources.Add("BackgroundColor", backgroundColor);
            resources.Add("DarkGreyColor", darkGreyColor);
            resources.Add("BlackTextColor", blackTextColor);
            resources.Add("WhiteTextColor", whiteTextColor);
            resources.Add("SilverColor", silverColor);

            var regularFont = new OnPlatform<string>
            {
                iOS = "Roboto-Regular",
                Android = "Roboto-Regular",
                WinPhone = "null"
            };
            resources.Add("RegularFont", regularFont);

            var boldFont = new OnPlatform<string>
            {
                iOS = "Roboto-Bold",
                Android = "sans-serif-medium",
                WinPhone = "null"
            };
            resources.Add("BoldFont", boldFont);

            string regular = regularFont;
            string bold = boldFont;

            var navigationPageStyle = new Style(typeof(NavigationPage));
            navigationPageStyle.Setters.Add(CreateSetter(NavigationPage.BarBackgroundColorProperty, backgroundColor));
            navigationPageStyle.Setters.Add(CreateSetter(NavigationPage.BarTextColorProperty, blueColor));
            resources.Add(navigationPageStyle);

            var headerLabelStyle = new Style(typeof(Label));
            headerLabelStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            headerLabelStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            headerLabelStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.WordWrap));
            headerLabelStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, 20d));
            headerLabelStyle.Setters.Add(CreateSetter(Label.TextColorProperty, blueColor));
            headerLabelStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, bold));
            resources.Add("HeaderLabelStyle", headerLabelStyle);

            var headerLabelStyleBlack = new Style(typeof(Label));
            headerLabelStyleBlack.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            headerLabelStyleBlack.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            headerLabelStyleBlack.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.WordWrap));
            headerLabelStyleBlack.Setters.Add(CreateSetter(Label.FontSizeProperty, 18d));
            headerLabelStyleBlack.Setters.Add(CreateSetter(Label.TextColorProperty, blackTextColor));
            headerLabelStyleBlack.Setters.Add(CreateSetter(Label.FontFamilyProperty, bold));
            resources.Add("HeaderLabelStyleBlack", headerLabelStyleBlack);

            var highlightedLabelStyle = new Style(typeof(Label));
            highlightedLabelStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            highlightedLabelStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.WordWrap));
            highlightedLabelStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            highlightedLabelStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, 15d));
            highlightedLabelStyle.Setters.Add(CreateSetter(Label.TextColorProperty, blackTextColor));
            highlightedLabelStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, bold));
            resources.Add("HighlightedLabelStyle", highlightedLabelStyle);

            var explainationPageLabelStyle = new Style(typeof(Label));
            explainationPageLabelStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            explainationPageLabelStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.WordWrap));
            explainationPageLabelStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            explainationPageLabelStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, 16d));
            explainationPageLabelStyle.Setters.Add(CreateSetter(Label.TextColorProperty, blackTextColor));
            explainationPageLabelStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, bold));
            resources.Add("ExplainationPageLabelStyle", explainationPageLabelStyle);

            var parameterRegularLabelStyle = new Style(typeof(Label)) { BaseResourceKey = "RegularLabelStyle" };
            parameterRegularLabelStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand));
            parameterRegularLabelStyle.Setters.Add(CreateSetter(Label.HorizontalTextAlignmentProperty, TextAlignment.End));
            resources.Add("ParameterRegularLabelStyle", parameterRegularLabelStyle);

            var regularLabelStyle = new Style(typeof(Label));
            regularLabelStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            regularLabelStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.WordWrap));
            regularLabelStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            regularLabelStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, 15d));
            regularLabelStyle.Setters.Add(CreateSetter(Label.TextColorProperty, blackTextColor));
            regularLabelStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, regular));
            resources.Add("RegularLabelStyle", regularLabelStyle);

            var splashLabelStyle = new Style(typeof(Label));
            splashLabelStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            splashLabelStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, 16d));
            splashLabelStyle.Setters.Add(CreateSetter(Label.TextColorProperty, Color.Black));
            splashLabelStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, bold));
            resources.Add("SplashLabelStyle", splashLabelStyle);

            var progressbarLabelStyle = new Style(typeof(Label));
            progressbarLabelStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            progressbarLabelStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.WordWrap));
            progressbarLabelStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            progressbarLabelStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, 16d));
            progressbarLabelStyle.Setters.Add(CreateSetter(Label.TextColorProperty, blackTextColor));
            progressbarLabelStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, bold));
            resources.Add("ProgressbarLabelStyle", progressbarLabelStyle);

            var progressbarLabelMinMaxStyle = new Style(typeof(Label));
            progressbarLabelMinMaxStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            progressbarLabelMinMaxStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.WordWrap));
            progressbarLabelMinMaxStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            progressbarLabelMinMaxStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, 16d));
            progressbarLabelMinMaxStyle.Setters.Add(CreateSetter(Label.TextColorProperty, blackTextColor));
            progressbarLabelMinMaxStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, regular));
            resources.Add("ProgressbarLabelMinMaxStyle", progressbarLabelMinMaxStyle);

            var groupLabelStyle = new Style(typeof(Label));
            groupLabelStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            groupLabelStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.WordWrap));
            groupLabelStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            groupLabelStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, 16d));
            groupLabelStyle.Setters.Add(CreateSetter(Label.TextColorProperty, blackTextColor));
            groupLabelStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, regular));
            resources.Add("GroupLabelStyle", groupLabelStyle);

            var groupLabelHeaderStyle = new Style(typeof(Label));
            groupLabelHeaderStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            groupLabelHeaderStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.WordWrap));
            groupLabelHeaderStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            groupLabelHeaderStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, 14d));
            groupLabelHeaderStyle.Setters.Add(CreateSetter(Label.TextColorProperty, blackTextColor));
            groupLabelHeaderStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, bold));
            resources.Add("GroupLabelHeaderStyle", groupLabelHeaderStyle);

            var infoLabelStyle = new Style(typeof(Label));
            infoLabelStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            infoLabelStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.WordWrap));
            infoLabelStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            infoLabelStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, 14d));
            infoLabelStyle.Setters.Add(CreateSetter(Label.TextColorProperty, darkGreyColor));
            infoLabelStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, regular));
            resources.Add("InfoLabelStyle", infoLabelStyle);

            var additionalInfoLabelStyle = new Style(typeof(Label));
            additionalInfoLabelStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            additionalInfoLabelStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.WordWrap));
            additionalInfoLabelStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            additionalInfoLabelStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, 14d));
            additionalInfoLabelStyle.Setters.Add(CreateSetter(Label.TextColorProperty, blackTextColor));
            additionalInfoLabelStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, bold));
            resources.Add("AdditionalInfoLabelStyle", additionalInfoLabelStyle);

            var additionalInfoDataStyle = new Style(typeof(Label));
            additionalInfoDataStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            additionalInfoDataStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.WordWrap));
            additionalInfoDataStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            additionalInfoDataStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, 14d));
            additionalInfoDataStyle.Setters.Add(CreateSetter(Label.TextColorProperty, blackTextColor));
            additionalInfoDataStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, regular));
            resources.Add("AdditionalInfoDataStyle", additionalInfoDataStyle);

            var infoLabelEndAlignmentStyle = new Style(typeof(Label)) { BaseResourceKey = "InfoLabelStyle" };
            infoLabelEndAlignmentStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand));
            infoLabelEndAlignmentStyle.Setters.Add(CreateSetter(Label.HorizontalTextAlignmentProperty, TextAlignment.End));
            resources.Add("InfoLabelEndAlignmentStyle", infoLabelEndAlignmentStyle);

            var entryStyle = new Style(typeof(Entry));
            entryStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            entryStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            entryStyle.Setters.Add(CreateSetter(Entry.FontSizeProperty, 16d));
            entryStyle.Setters.Add(CreateSetter(Entry.FontFamilyProperty, regular));
            entryStyle.Setters.Add(CreateSetter(Entry.TextColorProperty, blackTextColor));
            resources.Add("EntryStyle", entryStyle);

            var buttonStyle = new Style(typeof(Button));
            buttonStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            buttonStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.Center));
            buttonStyle.Setters.Add(CreateSetter(Button.FontSizeProperty, 16d));
            buttonStyle.Setters.Add(CreateSetter(VisualElement.HeightRequestProperty, 50d));
            buttonStyle.Setters.Add(CreateSetter(Button.FontFamilyProperty, bold));
            buttonStyle.Setters.Add(CreateSetter(Button.TextColorProperty, whiteTextColor));
            buttonStyle.Setters.Add(CreateSetter(VisualElement.BackgroundColorProperty, blackTextColor));
            resources.Add("ButtonStyle", buttonStyle);

            var heightedButtonStyle = new Style(typeof(Button)) { BaseResourceKey = "ButtonStyle" };
            heightedButtonStyle.Setters.Add(CreateSetter(VisualElement.HeightRequestProperty, 57d));
            resources.Add("HeightedButtonStyle", heightedButtonStyle);

            var separatorStyle = new Style(typeof(BoxView));
            separatorStyle.Setters.Add(CreateSetter(VisualElement.BackgroundColorProperty, silverColor));
            resources.Add("SeparatorStyle", separatorStyle);

            Resources = resources;
        }

        private static Setter CreateSetter(BindableProperty property, object value)
        {
            return new Setter { Property = property, Value = value };
        }

    }

}
