/*
 * A Frame exposing left and right swipe events, fired only when a caller invokes the matching
 * Raise method, with empty arguments.
 */
using System;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    public class SwipeableFrame : Frame {
        public void RaiseSwipedLeft() {
            SwipedLeft?.Invoke(this, new EventArgs());
        }

        public void RaiseSwipedRight() {
            SwipedRight?.Invoke(this, new EventArgs());
        }

        public event EventHandler SwipedLeft;
        public event EventHandler SwipedRight;
    }
}
