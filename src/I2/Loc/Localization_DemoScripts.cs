/*
 * Demo behaviours: releasing a mouse press on the object sends OnClick, which can switch to a
 * chosen language, while another behaviour cycles languages every three seconds.
 */
using UnityEngine;

namespace I2.Loc
{
	public class SimpleButton : MonoBehaviour
	{
		public void OnMouseUp()
		{
			gameObject.SendMessage( "OnClick", SendMessageOptions.DontRequireReceiver );
		}
	}

	public class ToggleLanguage : MonoBehaviour
	{
		
		void Start()
		{
			Invoke ("test", 3);
		}

		void test()
		{
			var langs = LocalizationManager.GetAllLanguages ();
			int pos = langs.IndexOf (LocalizationManager.CurrentLanguage);

			// An unknown current language restarts at index 0; otherwise it wraps, e.g. with 3
			// languages, position 2 becomes (2+1)%3 = 0.
			if (pos<0)
				pos = 0;
			else
				pos = (pos + 1) % langs.Count;
			LocalizationManager.CurrentLanguage = langs[pos];

			Invoke ("test", 3);
		}
	}

	public class dfSetLanguage : MonoBehaviour
	{
		public string Language;

		void OnClick ()
		{
			// Unknown names leave the current language unchanged.
			if (LocalizationManager.HasLanguage( Language ))
				LocalizationManager.CurrentLanguage = Language;
		}
	}

	public class I2CustomPersistentStorage : I2BasePersistentStorage
	{

	}
}
