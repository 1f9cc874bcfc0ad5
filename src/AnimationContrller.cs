/*
 * Spawns effect prefabs under this object from '|'-separated command strings and keeps each in
 * _List as an EffectObject tagged with an integer id supplied by the caller. Later calls use that
 * id to show, hide, tween or destroy the effect. The two create methods share one sequence: parse,
 * instantiate, parent, then place. They differ only in the parent they choose and in which fields
 * hold the optional scale and rotation. Id lookups scan _List in insertion order and act on the
 * first match, so when an id repeats only the earliest effect is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LuaFramework;
using UnityEngine;


/// <summary>
/// 动画可以，播放一些技能和施法效果
/// 
/// </summary>
public class AnimationContrller : MonoBehaviour {

	/// <summary>
	/// Holds the created EffectObjects in creation order; nothing checks that ids are unique.
	/// </summary>
	ArrayList _List = new ArrayList();
	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Expects 'path/name|x,y,z|id', optionally followed by '|scale' and '|rx,ry,rz'. For example,
	/// 'effects/fx/hit|0,1.5,0|7|2|0,90,0' loads 'hit' from 'effects/fx', places it at local
	/// (0,1.5,0) with id 7, scales it to 2 and turns it 90 degrees about its local y axis.
	/// </summary>
	public void createFBXEffect(string fileInfo)
	{
		string[] info = fileInfo.Split(new char[1]{'|'});
		string url = info[0];

		// The url must contain '/'. With none, LastIndexOf returns -1 and Substring(0, -1) throws.
		int endOff = url.LastIndexOf("/");

		string path = url.Substring(0, endOff);
		string fileName = url.Substring(endOff + 1);

		string[] posValue = info[1].Split(new char[1]{','});
		float x = float.Parse(posValue[0]);
		float y = float.Parse(posValue[1]);
		float z = float.Parse(posValue[2]);
		int id = int.Parse(info[2]);
		EffectObject eb = new EffectObject();
		eb.gameObject = GameObject.Instantiate(LuaHelper.GetResManager().LoadPrefabSync(path, fileName));
		// The prefab's rotation is saved before parenting because SetParent keeps the world pose
		// and rewrites the local rotation. Restoring it later makes that rotation relative to this
		// object.
		Quaternion rotation = eb.gameObject.transform.localRotation;
		eb.gameObject.transform.SetParent(this.transform);

		//设置shaderruan
		Renderer[] childMesh = eb.gameObject.transform.GetComponentsInChildren<MeshRenderer>();

		for(int c = 0;c < childMesh.Length;c++)
		{
			childMesh[c].sortingLayerName = "boneSortLayer";
			childMesh[c].sortingOrder = 100;
		}

		if( "effects/dun/dun-po1" == url)
		{
				GameObject effect = eb.gameObject.transform.FindChild("dun-po").gameObject;
				if(null != effect)
				{
					var cubeRenderer = effect.transform.GetComponent<Renderer>();
					cubeRenderer.material.shader = Shader.Find("Unlit/Transparent Cutout");
				}
		}

		eb.gameObject.transform.localPosition = new Vector3(x, y, z);
		eb.gameObject.transform.localRotation = rotation;
		// Parenting rewrites the local scale to keep the world size, so the scale is reset to 1
		// before any optional scale replaces it.
		eb.gameObject.transform.localScale = new Vector3(1, 1, 1);
		eb.setId(id);

		_List.Add(eb);

		//判断放大和旋转
		if(info.Length > 3)
		{
			//避免位置
			float scale = float.Parse(info[3]);
			eb.gameObject.transform.localScale = new Vector3(scale, scale, scale);
		}

		// An empty fifth field skips rotation, so a scale can be given alone. Rotate adds the
		// angles on top of the restored rotation in local space.
		if(info.Length > 4 && string.Empty != info[4])
		{
			string[] rotateValue = info[4].Split(new char[1]{','});
			float _rx = float.Parse(rotateValue[0]);
			float _ry = float.Parse(rotateValue[1]);
			float _rz = float.Parse(rotateValue[2]);

			eb.gameObject.transform.Rotate(new Vector3(_rx, _ry, _rz));
		}
	}

	public void createEffectInObject(string fileInfo)	
	{
		string[] info = fileInfo.Split(new char[1]{'|'});
		string url = info[0];

		int endOff = url.LastIndexOf("/");

		string path = url.Substring(0, endOff);
		string fileName = url.Substring(endOff + 1);

		string[] posValue = info[1].Split(new char[1]{','});
		float x = float.Parse(posValue[0]);
		float y = float.Parse(posValue[1]);
		float z = float.Parse(posValue[2]);
		int id = int.Parse(info[2]);
		EffectObject eb = new EffectObject();
		eb.gameObject = GameObject.Instantiate(LuaHelper.GetResManager().LoadPrefabSync(path, fileName));
		Quaternion rotation = eb.gameObject.transform.localRotation;
	
		// info[3] is a required child path. When Find returns null, the effect goes under this
		// object instead. Scale and rotation move to fields 4 and 5.
		Transform childTrans = this.transform.Find(info[3]);
		if(null != childTrans)
		{
			eb.gameObject.transform.SetParent(childTrans);
		}
		else
		{
			eb.gameObject.transform.SetParent(this.transform);
		}

		eb.gameObject.transform.localPosition = new Vector3(x, y, z);
		eb.gameObject.transform.localRotation = rotation;
		eb.gameObject.transform.localScale = new Vector3(1, 1, 1);
		eb.setId(id);

		_List.Add(eb);

		//判断放大和旋转
		if(info.Length > 4)
		{
			//避免位置
			float scale = float.Parse(info[4]);
			eb.gameObject.transform.localScale = new Vector3(scale, scale, scale);
		}

		if(info.Length > 5 && string.Empty != info[5])
		{
			string[] rotateValue = info[5].Split(new char[1]{','});
			float _rx = float.Parse(rotateValue[0]);
			float _ry = float.Parse(rotateValue[1]);
			float _rz = float.Parse(rotateValue[2]);

			eb.gameObject.transform.Rotate(new Vector3(_rx, _ry, _rz));
		}
	}


	public void removeEffect(int id)
	{
		// Returning right after Remove matters because an ArrayList enumerator throws if iteration
		// continues after the list changes.
		foreach(object t in _List)
		{
			EffectObject eb = (EffectObject)(t);

			if(eb.getId() == id)
			{
				_List.Remove(t);
				GameObject.Destroy(eb.gameObject);
				eb = null;
				return;
			}
		}
	}

	public void removeAllEffect()
	{
		foreach(object p in _List)
		{
			EffectObject eb = (EffectObject)(p);
			GameObject.Destroy(eb.gameObject);
			eb = null;
		}

		_List.Clear();
	}

	public void showEffect(int id)
	{
		foreach(object t in _List)
		{
			EffectObject eb = (EffectObject)(t);
			
			if(eb.getId() == id)
			{
				eb.gameObject.SetActive(true);
				break;
			}
		}
	}

	public void hideEffect(int id)
	{
		foreach(object t in _List)
		{
			EffectObject eb = (EffectObject)(t);
			
			if(eb.getId() == id)
			{
				eb.gameObject.SetActive(false);
				break;
			}
		}
	}

	/// <summary>
	/// scaleEffect
	/// </summary>
	/// <param name="info">Info.【特效ID,缩放倍数,持续时间】</param>
	public void scaleEffect(string info)
	{
		// Takes 'id,scale,seconds': '7,1.5,0.3' tweens effect 7 to a uniform scale of 1.5 over 0.3
		// seconds. The id is parsed as a float and compared against the int id.
		string[] EffectInfo = info.Split(new char[1]{','});
		float id = float.Parse(EffectInfo[0]);
		float _value = float.Parse(EffectInfo[1]);
		float time = float.Parse(EffectInfo[2]);
		
		foreach(object t in _List)
		{
			EffectObject eb = (EffectObject)(t);
			
			if(eb.getId() == id)
			{
				eb.gameObject.transform.DOScale(_value, time);
				break;
			}
		}
	}

	/// <summary>
	/// rotateEffect
	/// </summary>
	/// <param name="info">Info.【特效ID|x，y，z |时间】</param>
	public void rotateEffect(string info)
	{
		// Takes 'id|x,y,z|seconds'. The angles are a target, not an offset, so '7|0,180,0|0.5'
		// ends at 180 about y from any start.
		string[] EffectInfo = info.Split(new char[1]{'|'});
		int id = int.Parse(EffectInfo[0]);
		string[] angles = EffectInfo[1].Split(new char[1]{','});
		float rx = float.Parse(angles[0]);
		float ry = float.Parse(angles[1]);
		float rz = float.Parse(angles[2]);
		
		float time = float.Parse(EffectInfo[2]);
		
		foreach(object t in _List)
		{

			
			EffectObject eb = (EffectObject)(t);

			if(eb.getId() == id)
			{
				eb.gameObject.transform.DOLocalRotate(new Vector3(rx,ry,rz), time);
				break;
			}
		}
	}


	public void destroySelf()
	{
		// Destroying the host also destroys every effect parented beneath it; _List itself is left
		// as is.
		GameObject.Destroy(this.gameObject);
	}
}
