/*
 * Marks one language option as chosen or not: Select shows the mark and darkens the label,
 * Deselect hides the mark and lightens it. Either reference may be unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageButton : MonoBehaviour
{
	public string shortName;
	public Text languageLabel;
	public GameObject selectMark;

	public void Select()
	{
		if (selectMark != null)
		{
			selectMark.SetActive(true);
		}
		if (languageLabel != null)
		{
			languageLabel.color = new Color(73f / 255f, 53f / 255f, 43f / 255f);
		}
	}

	public void Deselect()
	{
		if (selectMark != null)
		{
			selectMark.SetActive(false);
		}
		if (languageLabel != null)
		{
			languageLabel.color = new Color(174f / 255f, 142f / 255f, 126f / 255f);
		}
	}
}
