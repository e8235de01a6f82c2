using Android.Content;
using SmartKeyPad.UI;

namespace SmartKeyPad.Droid.Renderers
{
    /// <summary>
    /// The native view of a ShapeView, which a phone draws as a lamp in the ShapeView's colour
    /// (the density turns Forms units into pixels); the stand-in phone draws nothing.
    /// </summary>
    public class Shape : Android.Views.View
    {
        public Shape(float density, Context context) : base(context)
        {
        }

        public ShapeView ShapeView { get; set; }
    }
}
