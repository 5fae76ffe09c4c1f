/*
 * Invokes a method, chosen by target behaviour and name, through SendMessage when asked.
 */
using System;
using UnityEngine;


namespace I2.Loc
{
	[Serializable]
	public class EventCallback
	{
		public MonoBehaviour Target;
		public string MethodName = string.Empty;
		
		public void Execute (UnityEngine.Object Sender=null)
		{
			// Does nothing outside play mode or without both target and name; a missing receiver
			// raises no error.
			if (HasCallback() && Application.isPlaying)
				Target.gameObject.SendMessage( MethodName, Sender, UnityEngine.SendMessageOptions.DontRequireReceiver );
		}
	    
		public bool HasCallback ()
		{
			return Target!=null && !string.IsNullOrEmpty(MethodName);
		}
	}
}
