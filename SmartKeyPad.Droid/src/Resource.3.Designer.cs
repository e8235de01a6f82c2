#pragma warning disable 1591

namespace SmartKeyPad.Droid {
	
	// The ids of the app's resources under Resources/ (written by hand: no resource compiler here).
	public partial class Resource {
		
		public partial class Drawable {
			public const int ic_launcher_smart_keypad_small = 0x7f020000;
			public const int rounded_corner_fill_edit = 0x7f020001;
		}
		
		public partial class Id {
			public const int address = 0x7f080000;
			public const int parameter_graphical_display = 0x7f080001;
			public const int parameter_name = 0x7f080002;
			public const int parameter_subname = 0x7f080003;
			public const int parameter_value = 0x7f080004;
			public const int sliding_tabs = 0x7f080005;
			public const int toolbar = 0x7f080006;
		}
		
		public partial class Layout {
			public const int parameter_list_row = 0x7f030000;
			public const int Tabbar = 0x7f030001;
			public const int Toolbar = 0x7f030002;
		}
		
		public partial class Style {
			public const int MyTheme = 0x7f0b0000;
			public const int MyTheme_SplashTheme = 0x7f0b0001;
		}
	}
}
