using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LuaInterface;

namespace LuaFramework {
	/// <summary>
	/// Drives a Lua table from a GameObject: Initiate binds the table (its gameObject, transform,
	/// behaviour and the named nodes and components set up on this behaviour) and calls its Awake;
	/// Start and OnDestroy are forwarded as the object's lifecycle runs.
	/// </summary>
	public class LuaBehaviour : View {
		/// <summary>
		/// A named child node handed to the Lua table as table[name].
		/// </summary>
		[Serializable]
		public class NodePair {
			public string name;
			public GameObject node;
		}

		/// <summary>
		/// A named component handed to the Lua table as table[name].
		/// </summary>
		[Serializable]
		public class Compnt {
			public string name;
			public Component component;
		}

		public NodePair[] objs;
		public Compnt[] compnts;

		private LuaTable luaTable;
		private List<UnityAction> clicks = new List<UnityAction>();
		private List<LuaFunction> clickFuncs = new List<LuaFunction>();

		public void Initiate(LuaTable tb) {
			luaTable = tb;
			tb["gameObject"] = gameObject;
			tb["transform"] = transform;
			tb["behaviour"] = this;
			if (objs != null) {
				foreach (NodePair pair in objs) {
					if (pair != null && !string.IsNullOrEmpty(pair.name)) tb[pair.name] = pair.node;
				}
			}
			if (compnts != null) {
				foreach (Compnt c in compnts) {
					if (c != null && !string.IsNullOrEmpty(c.name)) tb[c.name] = c.component;
				}
			}
			CallMethod("Awake");
		}

		void Start() {
			CallMethod("Start");
		}

		void OnDestroy() {
			CallMethod("OnDestroy");
			RemoveClick();
			if (luaTable != null) {
				luaTable.Dispose();
				luaTable = null;
			}
		}

		/// <summary>
		/// Calls table:name() when the table defines it.
		/// </summary>
		private void CallMethod(string name) {
			if (luaTable == null || !luaTable.IsAlive) return;
			LuaFunction func = luaTable[name] as LuaFunction;
			if (func != null) {
				func.Call(luaTable);
				func.Dispose();
			}
		}

		/// <summary>
		/// The Button on this object calls func(gameObject) when clicked.
		/// </summary>
		public void AddClick(LuaFunction luafunc) {
			Button button = GetComponent<Button>();
			if (button == null || luafunc == null) return;
			GameObject go = gameObject;
			UnityAction action = delegate() {
				luafunc.Call(go);
			};
			button.onClick.AddListener(action);
			clicks.Add(action);
			clickFuncs.Add(luafunc);
		}

		/// <summary>
		/// Removes the click handlers added through AddClick.
		/// </summary>
		public void RemoveClick() {
			Button button = GetComponent<Button>();
			if (button != null) {
				foreach (UnityAction action in clicks) {
					button.onClick.RemoveListener(action);
				}
			}
			foreach (LuaFunction func in clickFuncs) {
				func.Dispose();
			}
			clicks.Clear();
			clickFuncs.Clear();
		}

		public void SetObjActive(bool active) {
			gameObject.SetActive(active);
		}

		/// <summary>
		/// Merges the meshes of go's children into one mesh on go's own MeshFilter (in go's local
		/// space) and hides the children that held them.
		/// </summary>
		public void CombineToMesh(GameObject go) {
			MeshFilter[] filters = go.GetComponentsInChildren<MeshFilter>();
			List<CombineInstance> combine = new List<CombineInstance>();
			Matrix4x4 toLocal = go.transform.worldToLocalMatrix;
			foreach (MeshFilter filter in filters) {
				if (filter.gameObject == go || filter.sharedMesh == null) continue;
				CombineInstance ci = new CombineInstance();
				ci.mesh = filter.sharedMesh;
				ci.transform = toLocal * filter.transform.localToWorldMatrix;
				combine.Add(ci);
				filter.gameObject.SetActive(false);
			}
			MeshFilter target = go.GetComponent<MeshFilter>();
			if (target == null) {
				target = go.AddComponent<MeshFilter>();
			}
			Mesh mesh = new Mesh();
			mesh.CombineMeshes(combine.ToArray());
			target.sharedMesh = mesh;
		}
	}
}
