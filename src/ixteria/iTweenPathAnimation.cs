/*
 * Moves this object along the node list of a sibling iTweenPath component as a DOTween sequence.
 * Start runs it automatically when autoRun is set. Update can re-run it periodically while the
 * path is being edited.
 */
using UnityEngine;
using DG.Tweening;

namespace ixteria
{
	/// <summary>
	/// 路径动画
	/// </summary>
	public class iTweenPathAnimation:MonoBehaviour {

		public float editRefreshInterval = -1;
		public bool autoRun = true;
		public Ease animationMode = Ease.Linear;
		public iTweenPathAnimation()
		{
		}
		
		
		void Start () {
			if (autoRun) 
			{
				Run();
			}
		}
		
		public void Run(TweenCallback callback = null)
		{
			iTweenPath iTweenPath = GetComponent<iTweenPath> ();
			this.callback = callback;
			
			// The path needs at least one node, or indexing nodePositionList[0] below throws.
			Vector3[] nodePositionList = new Vector3[iTweenPath.nodeCount];
			for (int i = 0; i < iTweenPath.nodeCount; i++)
			{
				nodePositionList [i] = iTweenPath.nodes [i];
			}
			this.transform.localPosition = nodePositionList[0];
			// Kill(true) completes the old sequence first, which also fires any callback it had
			// appended.
			if (sq != null)sq.Kill (true);
			sq = DOTween.Sequence ();
			
			sq.Append (this.transform.DOLocalPath (nodePositionList, iTweenPath.duringtime, PathType.CatmullRom, PathMode.Full3D, 10, Color.red).SetEase (animationMode));
			
			// With a callback the path plays once and then calls it. Without one it loops
			// loopTimes.
			if (callback != null)
				sq.AppendCallback (callback);
			else
				// 动画执行循环
				sq.SetLoops (iTweenPath.loopTimes);
		}
		
		//设置 editRefreshInterval>0 达到动态设置路径动画的效果
		private float editDuringTime;
		Sequence sq;
		TweenCallback callback;
		
		void Update () {
			// The value -1 disables refreshing. Any other value re-runs the path every
			// editRefreshInterval seconds with the stored callback.
			if (editRefreshInterval != -1) {
				editDuringTime += Time.deltaTime;
				if (editDuringTime >= editRefreshInterval) {
					editDuringTime = 0;
					Run(callback);
				}
			}
		}
	}
}
