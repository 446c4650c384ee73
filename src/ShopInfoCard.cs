using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Cross-fades between a card's main panel and its description panel.
/// </summary>
public class ShopInfoCard : MonoBehaviour {

    [SerializeField]
    private CanvasGroup mainGroup;

    [SerializeField]
    private CanvasGroup descriptionGroup;

    [SerializeField]
    private Text descriptionLabel;

    [SerializeField]
    private GameObject infoButton;

    public void SetInfoButton(bool visible)
    {
        infoButton.SetActive(visible);
    }

    public void SetDescription(string description)
    {
        descriptionLabel.text = description;
    }

    /// <summary>
    /// Alpha is set to 0 before the panel is enabled, so it does not flash at full opacity. The
    /// hidden panel is disabled only after its 0.3 s fade ends; fades still running are killed
    /// first, so an earlier fade-out cannot disable the panel shown now.
    /// </summary>
    public void ShowMainPanel()
    {
        mainGroup.DOKill();
        descriptionGroup.DOKill();
        mainGroup.alpha = 0;
        mainGroup.gameObject.SetActive(true);
        mainGroup.DOFade(1, 0.3f);
        descriptionGroup.DOFade(0, 0.3f).OnComplete(() =>
            {
                descriptionGroup.gameObject.SetActive(false);
            }
        );
    }

    /// <summary>
    /// Mirrors ShowMainPanel.
    /// </summary>
    public void ShowDescriptionPanel()
    {
        mainGroup.DOKill();
        descriptionGroup.DOKill();
        descriptionGroup.alpha = 0;
        descriptionGroup.gameObject.SetActive(true);
        descriptionGroup.DOFade(1, 0.3f);
        mainGroup.DOFade(0, 0.3f).OnComplete(() =>
            {
                mainGroup.gameObject.SetActive(false);
            }
        );
    }

}
