/*
 * Boots the framework by starting AppFacade, then makes sure an ImageCache folder exists under the
 * persistent data path.
 */
using UnityEngine;
using System.IO;

namespace LuaFramework {
    public class Main : MonoBehaviour {
        void Start() {
            AppFacade.Instance.StartUp();   //启动游戏
			CreateSingleton();
        }
		
		public void CreateSingleton()
		{
			if(!Directory.Exists(Application.persistentDataPath + "/ImageCache/"))
			{
				Directory.CreateDirectory(Application.persistentDataPath + "/ImageCache/");
			}
		}
    }
}
