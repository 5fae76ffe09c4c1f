/*
 * Fills a UI Dropdown with the available languages each time the object is enabled and sets the
 * current language from whichever option the user picks.
 */
using UnityEngine;
namespace I2.Loc
{
	[AddComponentMenu("I2/Localization/SetLanguage Dropdown")]
	public class SetLanguageDropdown : MonoBehaviour
	{
		void OnEnable()
		{
			var dropdown = GetComponent<UnityEngine.UI.Dropdown>();
			if (dropdown == null)
			{
				return;
			}

			string currentLanguage = LocalizationManager.CurrentLanguage;
				
			if (LocalizationManager.Sources.Count == 0)
			{
				LocalizationManager.UpdateSources();
			}
				
			var languages = LocalizationManager.GetAllLanguages(true);
				
			dropdown.ClearOptions();
			dropdown.AddOptions(languages);
			// IndexOf gives -1 if the current language is not in the list.
			dropdown.value = languages.IndexOf(currentLanguage);

			// Removing first keeps repeated enables from stacking duplicate listeners.
			dropdown.onValueChanged.RemoveListener(OnValueChanged);
			dropdown.onValueChanged.AddListener(OnValueChanged);
		}

		void OnValueChanged(int index)
		{
			var dropdown = GetComponent<UnityEngine.UI.Dropdown>();
			// A negative index is clamped to the first option.
			if (index < 0)
			{
				index = 0;
				dropdown.value = index;
			}

			LocalizationManager.CurrentLanguage = dropdown.options[index].text;
		}
	}
}
