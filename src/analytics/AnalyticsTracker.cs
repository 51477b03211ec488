/*
 * Wraps the library page-view tracker: the given path segments are joined into one path and sent
 * with a property id, which by default is the class constant.
 */
using kairo.unity.analytics;

namespace analytics
{
	public class AnalyticsTracker
	{
		private const string PROPERTY_ID = "UA-XXXXXXXX-X";
		
		public AnalyticsTracker()
		{	 
		}
	
		// ページビュートラッキング
		public static void TrackPageView ( bool packageName,  params string[] p ){
			TrackPageViewId( packageName, PROPERTY_ID, p );
		}
		
		// ページビュートラッキング
		public static void TrackPageViewId ( bool packageName, string id,  params string[] p ){
			// Segments {"menu","shop"} become "menu/shop"; with no segments the path stays empty.
			string path = string.Empty;
			for(long i = 0; i < p.Length; i++){
				if(i != 0) path += "/";
				path += p[i];
			}
			kairo.unity.analytics.AnalyticsTracker.TrackPageView(packageName, id, new string[]{ path });
			
		}
		
		public static void DispatchPageView(){
		}
		
	}
}
