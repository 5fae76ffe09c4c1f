/*
 * Runs coroutines for code that has no MonoBehaviour of its own, through one hidden host object
 * created on first use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace I2
{
	public class CoroutineManager : MonoBehaviour
	{
		static CoroutineManager	mInstance = null;
		
		public static Coroutine Start( IEnumerator coroutine )
		{
			// Unity's null check also recreates the host if it was destroyed.
			if( mInstance ==null)
			{
				GameObject go = new GameObject("_Coroutiner");
				go.hideFlags |= HideFlags.HideAndDontSave;
				mInstance = go.AddComponent<CoroutineManager>();
				if (Application.isPlaying) GameObject.DontDestroyOnLoad( go );
			}
			return mInstance.StartCoroutine( coroutine );
		}
	}
}
