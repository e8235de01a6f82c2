/*
 * Loads the compiled XAML layout, then sets fixed heights on two blocks depending on whether the
 * current culture is German or not.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class CommissioningStartingStoppingView : ContentView
  {
    public CommissioningStartingStoppingView()
    {
      // Must run first, because it creates the named blocks that the height settings below refer
      // to.
      InitializeComponent();
      // A prefix test, so any culture name starting with "de", such as "de-DE" or "de-CH", takes
      // this branch.
      if (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
      {
        StartMethodBlock.HeightRequest = 168;
        StartAtPowerUpMethodBlock.HeightRequest = 185;
      }
      else
      {
        StartMethodBlock.HeightRequest = 169;
        StartAtPowerUpMethodBlock.HeightRequest = 165;
      }
    }
  }
}
