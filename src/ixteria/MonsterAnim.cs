/*
 * Freezes and restarts every active child Animator and ParticleSystem together.
 */
using UnityEngine;

namespace ixteria
{
	/// <summary>
	/// Monster animation.斯
	/// 暂停的，和播放
	/// </summary>
	public class MonsterAnim : MonoBehaviour {
		public MonsterAnim()
		{
		}

		/// <summary>
		/// Pauses all.
		/// </summary>
		public void PauseAll()
		{
			   Animator[] list = this.GetComponentsInChildren<Animator>();
			   for(int c = 0;c <list.Length;c++)
			   {
			   	   // Speed 0 holds animators on their current frame.
			   	   list[c].speed = 0;
			   }

			ParticleSystem[] listPar = this.GetComponentsInChildren<ParticleSystem>();
			for(int c = 0;c <listPar.Length;c++)
			{
				listPar[c].Pause();
			}
		}

		/// <summary>
		/// Resumes all.
		/// </summary>
		public void ResumeAll()
		{
			Animator[] list = this.GetComponentsInChildren<Animator>();
			for(int c = 0;c <list.Length;c++)
			{
				// Resuming always sets speed to 1, not to whatever speed was in use before the
				// pause.
				list[c].speed = 1;
			}

			ParticleSystem[] listPar = this.GetComponentsInChildren<ParticleSystem>();
			
			for(int c = 0;c <listPar.Length;c++)
			{
				listPar[c].Play();
			}
		}
	}
}
