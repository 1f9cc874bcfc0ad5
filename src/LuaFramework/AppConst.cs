namespace LuaFramework {
	/// <summary>
	/// 应用常量: app settings; the server addresses are settings so a host can point them elsewhere.
	/// </summary>
	public class AppConst {
		public const string AppName = "Tribal";
		public static string version = string.Empty;
		public static string channel = "official";
		public static string unzipOverFile = "unzipover.txt";

		/// <summary>Version-check (GM) server, asked whether a new package exists.</summary>
		public static string GmUrl = "http://203.0.113.10/gm/index.php?p=front&c=Link&act=version";
		/// <summary>Patch CDN root: &lt;PatchUrl&gt;/patch/&lt;platform&gt;/&lt;channel&gt;/v&lt;version&gt;/...</summary>
		public static string PatchUrl = "http://patch-cdn.example/update/version";
		/// <summary>Full resource package that WishDownload fetches.</summary>
		public static string DownloadUrl = "http://downloads.example/update/version/patch/windows/v0.0.9/StreamingAssets.zip";
	}
}
