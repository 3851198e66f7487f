#pragma warning disable 1591

namespace LanroTec.Droid {
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		
		public partial class Drawable {
		
			public const int defbubble = 2131230800;
		
			public const int poi_marker = 2131230801;
		
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
		
			private Drawable() {
			}
		}
		
		public partial class Id {
		
			public const int markerGroupImageView = 2131362000;
		
			public const int markerIconView = 2131362001;
		
			public const int markerLabelContent = 2131362002;
		
			public const int markerLabelTitle = 2131362003;
		
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
		
			private Id() {
			}
		}
		
		public partial class Layout {
		
			public const int InfoWindow = 2131558440;
		
			public const int marker_group = 2131558441;
		
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
		
			private Layout() {
			}
		}
	}
}
