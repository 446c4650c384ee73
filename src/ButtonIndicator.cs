/*
 * Shows a status badge by switching child objects on and off. It picks a red or green background
 * and an alert, check or number icon. setState sets both from the colour and content constants,
 * and a disabled colour hides every child. A number badge with a count of zero hides the whole
 * object instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonIndicator : MonoBehaviour {

	
	public const int STATE_RED = 0;
	public const int STATE_GREEN = 1;
	public const int STATE_DISABLED = 2;
	
	public const int CONTENT_STATE_ALERT = 0;
	public const int CONTENT_STATE_CHECK = 1;
	public const int CONTENT_STATE_NUMBER = 2;

	/// <summary>
	/// Aliases give these values meanings: NEEDS_ATTENTION is the red background, NEED_MORE_ITEMS
	/// is the green one, and TYPE_READY is numeric content.
	/// </summary>
	public const int NEEDS_ATTENTION = STATE_RED;
	public const int NEED_MORE_ITEMS = STATE_GREEN;
	public const int TYPE_READY = CONTENT_STATE_NUMBER;
	
	public GameObject backgroundRed;
	public GameObject backgroundGreen;
	
	public GameObject contentAlert;
	public GameObject contentCheck;
	public GameObject contentNumber;
	
	public void setState(int colorState, int contentState, int number=1)
	{
		// A zero count on a number badge deactivates the badge's own GameObject, not just its
		// children. For example, setState(STATE_GREEN, CONTENT_STATE_NUMBER, 0) hides it.
		// STATE_DISABLED skips this and falls through to hide only the children.
		if (contentState == ButtonIndicator.CONTENT_STATE_NUMBER && number == 0 && colorState != ButtonIndicator.STATE_DISABLED) {
			this.gameObject.SetActive(false);
			return;
		}
		
		if (colorState == ButtonIndicator.STATE_RED)
		{
			backgroundRed.SetActive(true);
			backgroundGreen.SetActive(false);
		}
		else if (colorState == ButtonIndicator.STATE_GREEN)
		{
			backgroundRed.SetActive(false);
			backgroundGreen.SetActive(true);
		}
		else 
		{
			// Every colour value other than red or green ends up here, STATE_DISABLED included.
			// The icons are cleared too, because the content block below is skipped for disabled.
			backgroundRed.SetActive(false);
			backgroundGreen.SetActive(false);
			contentAlert.SetActive(false);
			contentCheck.SetActive(false);
			contentNumber.SetActive(false);
		}
		
		if (colorState != ButtonIndicator.STATE_DISABLED) 
		{
			if(contentState == ButtonIndicator.CONTENT_STATE_ALERT)
			{
				contentAlert.SetActive(true);
				contentCheck.SetActive(false);
				contentNumber.SetActive(false);
			}
			else if (contentState == ButtonIndicator.CONTENT_STATE_CHECK)
			{
				contentAlert.SetActive(false);
				contentCheck.SetActive(true);
				contentNumber.SetActive(false);
			}
			else
			{
				// Any content value other than alert or check shows the number, so out-of-range
				// values act like CONTENT_STATE_NUMBER.
				contentAlert.SetActive(false);
				contentCheck.SetActive(false);
				contentNumber.SetActive(true);
				
				contentNumber.GetComponent<Text>().text = number.ToString();
			}
		}
		
	}
}
