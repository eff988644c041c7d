using _Microsoft.Android.Resource.Designer;

namespace PelsaVo {
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
		
		public Resource() {
		}
	}
}
