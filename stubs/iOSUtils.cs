// Stand-in for the iOS plug-in: the store address built from the app id.
public class iOSUtils {
	public static string GetAppDownloadUrl(string appId) {
		return "https://itunes.apple.com/app/id" + appId;
	}
}
