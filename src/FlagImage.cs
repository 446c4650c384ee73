/*
 * Shows the flag for the currently loaded language, once at Start and again whenever UpdateImage
 * is called. It does nothing if the object has no Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagImage : MonoBehaviour 
{
	private Image _flagImage;

	void Awake()
	{
		_flagImage = GetComponent<Image>();
	}

	void Start()
	{
		UpdateImage();
	}

	public void UpdateImage()
	{
		if (_flagImage)
		{
			string imageName = LanguageHelper.GetFlagName(SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
			_flagImage.sprite = GameManager.instance.GetImage(imageName);
		}
	}
}
