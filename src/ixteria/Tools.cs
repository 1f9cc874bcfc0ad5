using UnityEngine;

namespace ixteria
{
	public class Tools {
		/// <summary>
		/// 返回键: the back key once the game runs, and the OK of the quit prompt (BackScript),
		/// leave the game.
		/// </summary>
		public static void onClickBack() {
			Debug.Log("onClickBack: quit");
			Application.Quit();
		}
	}
}
