/*
 * Holds a set of bindable properties (a title, three icon source strings, a text colour, a tint
 * colour and a Type). Each setter returns early when the new value equals the stored one, and
 * otherwise hands both to ChangeAndNotify from SmartKeyPadBaseModel. The small
 * BurgerMenuUpdateNotifier class beside it carries a connection flag and a DeviceType as plain
 * public fields, with no change notification.
 */
using System;
using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    public class BurgerMenuModel : SmartKeyPadBaseModel
    {
        private string title;
        private string iconSource;
        private Type targetType;
        private string selectedIconSource;
        private string normalIconSource;
        /// <summary>
        /// Both colours start as Color.Transparent, so an item that never sets them holds a fully
        /// transparent text and tint colour.
        /// </summary>
        private Color textColor = Color.Transparent;
        
        private Color tintColor = Color.Transparent;
        
        public Color TintColor
        {
            get => tintColor;

            set
            {
                // The equality check skips ChangeAndNotify when the value is unchanged, and every
                // other setter in this class repeats the same guard.
                if (value == tintColor)
                {
                    return;
                }

                ChangeAndNotify(ref tintColor, value);
            }
        }

        public Color TextColor
        {
            get => this.textColor;

            set
            {
                if (value == this.textColor)
                {
                    return;
                }

                ChangeAndNotify(ref textColor, value);
            }
        }

        public string Title
        {
            get => this.title;

            set
            {
                if (value == this.title)
                {
                    return;
                }

                ChangeAndNotify(ref title, value);
            }
        }

        public string IconSource
        {
            get => this.iconSource;

            set
            {
                if (value == this.iconSource)
                {
                    return;
                }

                ChangeAndNotify(ref iconSource, value);
            }
        }

        public string SelectedIconSource
        {
            get => this.selectedIconSource;

            set
            {
                if (value == this.selectedIconSource)
                {
                    return;
                }

                ChangeAndNotify(ref selectedIconSource, value);
            }
        }

        public string NormalIconSource
        {
            get => this.normalIconSource;

            set
            {
                if (value == this.normalIconSource)
                {
                    return;
                }

                ChangeAndNotify(ref normalIconSource, value);
            }
        }

        public Type TargetType
        {
            get
            {
                return this.targetType;
            }

            set
            {
                // Type values compare with ==, so assigning the same Type again does nothing.
                if (value == this.targetType)
                {
                    return;
                }

                ChangeAndNotify(ref targetType, value);
            }
        }




    }



    /// <summary>
    /// Declared without an access modifier, so it is internal to the assembly, and its fields are
    /// set and read directly.
    /// </summary>
    class BurgerMenuUpdateNotifier
    {
        public Boolean isConnected;
        public DeviceType deviceType;
    }
}
