using UnityEngine;
using UnityEngine.UI;

namespace LuaFramework {
	/// <summary>
	/// 新版本提示: shows the new package's address; the button opens it.
	/// </summary>
	public class UpdatePanel : MonoBehaviour {
		public Text urlText;
		public Button updateBtn;
		private string url;

		void Awake() {
			if (updateBtn != null) updateBtn.onClick.AddListener(() => {
				Application.OpenURL(url);
			});
		}

		public void setUrl(string url) {
			this.url = url;
			if (urlText != null) urlText.text = url;
		}
	}
}
