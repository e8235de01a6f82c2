using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Button whose platform renderer reports touch down and up, so a page can repeat an action
    /// while it is held (Pressed until Released).
    /// </summary>
    public class LongPressedButton : Button
    {
        /// <summary>
        /// Called by the renderer when the button is touched; raises Pressed.
        /// </summary>
        public void OnPressed()
        {
            SendPressed();
        }

        /// <summary>
        /// Called by the renderer when the touch ends; raises Released.
        /// </summary>
        public void OnReleased()
        {
            SendReleased();
        }
    }
}
