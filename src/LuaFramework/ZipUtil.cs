using ICSharpCode.SharpZipLib.Zip;

namespace LuaFramework {
	public class ZipUtil {
		/// <summary>
		/// Extracts every entry below destDir, creating folders and overwriting files.
		/// </summary>
		public static void Unzip(string zipFilePath, string destDir) {
			new FastZip().ExtractZip(zipFilePath, destDir, null);
		}
	}
}
