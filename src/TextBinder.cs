/*
 * Fills a UI Text with a string looked up by textID through a Lua table. The LuaManager and the
 * Lua module are cached in statics, so only the first Start that finds them does the lookup, and
 * later instances reuse it.
 */
using UnityEngine;
using UnityEngine.UI;

using LuaFramework;

using LuaInterface;


public class TextBinder : MonoBehaviour
{
		public Text text;
	    public string textID;

		private static LuaTable luaStringBinder = null;

        private static LuaManager luaManager;

        // Use this for initialization
        void Start () {

            if (luaManager == null)
            {
                luaManager = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
            }

			if (luaStringBinder == null)
			{
                // require returns the module table as its first result. If it returns null, the
                // next instance's Start tries again.
                object[] luaRet = luaManager.CallFunction("require", "util.LuaStringBinder");
                if (luaRet != null)
                {
                    luaStringBinder = (luaRet[0] as LuaTable);
                }
            }

            // Runs before the lookup so that a Text on this object is used when none was assigned.
            ResetText();

			if (text != null && luaStringBinder != null)
			{
				LuaFunction getLang = luaStringBinder["GetLang"] as LuaFunction;
				if (getLang != null)
				{
					object[] res =  getLang.Call(luaStringBinder, textID);
					// A nil result leaves the current text in place.
					if (res != null && res[0] != null)
					{
						text.text = (res[0] as string);
					}
				}
			}
        }

        public void ResetText()
        {
            if (text == null)
            {
                text = GetComponent<Text>();
            }
        }
}
