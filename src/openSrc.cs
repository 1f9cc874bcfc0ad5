/*
 * OpenOver plays an opening transition with a DOTween sequence. The sequence spawns the OpenFocus
 * prefab under the UI canvas, shrinks its circle child to nothing and then hands control to the
 * Lua function AniToGame. Start and Update do nothing.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class openSrc : MonoBehaviour {
    void Start()
    {
        
    }
    void Update()
    {
        
    }

    public void OpenOver()
    {
        Debug.Log("OpenOver has been done");

        
        Sequence s = DOTween.Sequence();

        s.AppendCallback(()=>
        {
            GameObject focus = UnityEngine.Object.Instantiate(Resources.Load("prefabs/OpenFocus") as GameObject);
            // The later callback finds the instance by this name, so changing the name here would
            // break that lookup.
            focus.name = "OpenFocus";
            // Parenting comes before the scale and position reset, so the instance lands at the
            // canvas origin at unit scale.
            focus.transform.parent = GameObject.Find("UIRoot/Canvas").transform;
            focus.transform.localScale = Vector3.one;
            focus.transform.localPosition = Vector3.zero;
        });
        s.AppendInterval(0.05f);
        s.AppendCallback(() => {
            // This callback only starts the scale tween and does not append it, so the tween runs
            // on its own. The 1.8-second interval that follows covers its 1.3 seconds plus half a
            // second.
            GameObject.Find("OpenFocus").transform.FindChild("circle").DOScale(0f,1.3f);
        });
        s.AppendInterval(1.8f);
        s.AppendCallback(() => {
            LuaFramework.LuaManager luaMgr = AppFacade.Instance.GetManager<LuaFramework.LuaManager>("LuaManager");
            // After the wait, the Lua module ui.playerInfoUi is loaded with require and its
            // AniToGame function is called.
            LuaInterface.LuaTable pkg_AniToGame = luaMgr.CallFunction("require", "ui.playerInfoUi")[0] as LuaInterface.LuaTable;
            LuaInterface.LuaFunction desc_func_AniToGame = pkg_AniToGame["AniToGame"] as LuaInterface.LuaFunction;
            desc_func_AniToGame.Call();
        });
        s.AppendInterval(0.2f);
        s.AppendCallback(() => { });
    }
}
