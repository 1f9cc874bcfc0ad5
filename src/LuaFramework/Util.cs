using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace LuaFramework {
	public class Util {
		/// <summary>
		/// 数据目录 (ends with '/'): on a device the app's folder under the persistent data path; in
		/// the editor the StreamingAssets folder itself, as nothing is extracted there.
		/// </summary>
		public static string DataPath {
			get {
				if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
					return Application.streamingAssetsPath + "/";
				}
				return Application.persistentDataPath + "/" + AppConst.AppName.ToLower() + "/";
			}
		}

		/// <summary>
		/// 应用程序内容路径: what the package ships (files.txt, StreamingAssets.zip).
		/// </summary>
		public static string AppContentPath() {
			return Application.streamingAssetsPath + "/";
		}

		/// <summary>
		/// Lower-case hex MD5 of the file's bytes.
		/// </summary>
		public static string md5file(string file) {
			using (FileStream fs = File.OpenRead(file))
			using (MD5 md5 = MD5.Create()) {
				StringBuilder sb = new StringBuilder();
				foreach (byte b in md5.ComputeHash(fs)) sb.Append(b.ToString("x2"));
				return sb.ToString();
			}
		}
	}
}
