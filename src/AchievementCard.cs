/*
 * Shows one achievement type as a card with its icon, name, one star per level taken, progress
 * toward the next level and that level's reward, plus buttons to take the reward or watch a video
 * ad that doubles the diamonds. ShowAchievement stores the type and counter, then UpdateCard picks
 * one of three layouts: top level taken, reward ready, or still in progress. Level and bonus state
 * live in the achievement manager and game state, and the card re-reads them on every update.
 * Awake must run before ShowAchievement, because it finds children by fixed paths and the parent
 * window by component.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ProgressBar;
using SmartLocalization.Editor;
using System.Linq;

public class AchievementCard : MonoBehaviour
{
	/// <summary>
	/// Supplies the ad placement for ad checks and refreshes every card's ad button after a
	/// doubling.
	/// </summary>
	private AchievementWindow _parentWindow;
    
    private Image _icon;
    private Text _nameLabel;
    private Text _descriptionLabel;
    private Button _takeButton;
    private Button _adsButton;
    
    /// <summary>
    /// Holds Star1 to Star4 in that order; UpdateCard indexes 0 to 3, so all four children must
    /// exist.
    /// </summary>
    private List<GameObject> _stars = new List<GameObject>();

    private GameObject _rewardContainer;
    private Text _crystalLabel;
    private Text _experienceLabel;

    private GameObject _progressContainer;
    private ProgressBarBehaviour _progress;
    private Text _progressLabel;
    private Text _progressMaxLabel;
    
    // Model
    private int _achievementType;
    private int _currentCount;
    /// <summary>
    /// Copy of the next level's reward, with diamonds doubled once the ad bonus is recorded; this
    /// is what OnTakeButton pays out. It stays null until UpdateReward runs on a card below the top
    /// level.
    /// </summary>
    private List<AchievementRewardConfiguration> _currentReward;
	
	void Awake()
	{
	    _parentWindow = transform.parent.GetComponent<AchievementWindow>();
		_icon = transform.Find("AchieveIcon").GetComponent<Image>();
		_nameLabel = transform.Find("TextAchieveName").GetComponent<Text>();
		_descriptionLabel = transform.Find("TextAchieveDesc").GetComponent<Text>();
		
		_takeButton = transform.Find("Buttons/GreenButtonBig").GetComponent<Button>();
		_takeButton.onClick.RemoveAllListeners();
		_takeButton.onClick.AddListener(OnTakeButton);
        
        _adsButton = transform.Find("Buttons/VideoAdButton").GetComponent<Button>();
        _adsButton.onClick.RemoveAllListeners();
        _adsButton.onClick.AddListener(ShowAd);
        
		// Star i is found by name, so Star1 lands at index 0 and is lit first.
		for (int i = 1; i <= 4; i++)
		{
			GameObject star = transform.Find("Star" + i).gameObject;
			_stars.Add(star);
		}
		
    	_rewardContainer = transform.Find("Reward").gameObject;
		_crystalLabel = transform.Find("Reward/RewardCrystal/TextRewardCount").GetComponent<Text>();
		_experienceLabel = transform.Find("Reward/RewardExp/TextRewardCount").GetComponent<Text>();
		
		_progressContainer = transform.Find("Progress").gameObject;
		_progress = transform.Find("Progress/ProgressBar").GetComponent<ProgressBarBehaviour>();
		_progressLabel = transform.Find("Progress/TextProgress").GetComponent<Text>();
		_progressMaxLabel = transform.Find("Progress/TextProgressMax").GetComponent<Text>();
	}
	
	public void ShowAchievement(int achievementType, int currentCount)
	{
	    _achievementType = achievementType;
	    _currentCount = currentCount;
		UpdateCard();
	}

    public void UpdateCard()
	{
	    UpdateReward();
		// One star per level of the highest taken achievement, none if nothing is taken; with
		// level 2 taken, Star1 and Star2 show and Star3 and Star4 hide.
		int starsCount = (MaxTakenAchievement != null) ? MaxTakenAchievement.Configuration.level : 0;
        for (int i = 0; i < 4; i++)
		{
			_stars[i].SetActive(i < starsCount);
		}

		// At the top level there is no next achievement, so the icon and title come from the level
		// 1 configuration and the bar is filled by passing the counter as both value and total.
		if (IsMaxLevel)
		{
			_descriptionLabel.gameObject.SetActive(false);
			_progressContainer.SetActive(true);
			_rewardContainer.SetActive(false);
			_takeButton.gameObject.SetActive(false);
			_adsButton.gameObject.SetActive(false);

			AchievementConfiguration configuration = GameConfiguration.GetAchievement(_achievementType, 1);
			_icon.sprite = GameManager.instance.GetImage(configuration.IconName);
			_nameLabel.text = GameConfiguration.GetTranslation(configuration.title);
			SetProgress(_currentCount, _currentCount, true);
		}
		else if (CanTakeReward)
		{
		    _descriptionLabel.gameObject.SetActive(true);
			_progressContainer.SetActive(false);
			_rewardContainer.SetActive(true);
			_takeButton.gameObject.SetActive(true);
			// The ad offer appears only if this level's diamonds are not yet doubled and the
			// placement allows doubling.
			_adsButton.gameObject.SetActive(!IsBonusTaken() && AdsHelpers.CanDoublingBonus(_parentWindow.Placement));

			_icon.sprite = GameManager.instance.GetImage(NextAchievement.IconName);
			_nameLabel.text = GameConfiguration.GetTranslation(NextAchievement.title);
			// The translated description is a format string that receives the requirement as its
			// first argument.
			_descriptionLabel.text = string.Format(GameConfiguration.GetTranslation(NextAchievement.description), NextAchievement.requirement);
			SetReward(_currentReward);
		}
		else
		{
			_descriptionLabel.gameObject.SetActive(true);
			_progressContainer.SetActive(true);
			_rewardContainer.SetActive(true);
			_takeButton.gameObject.SetActive(false);
			_adsButton.gameObject.SetActive(false);

			_icon.sprite = GameManager.instance.GetImage(NextAchievement.IconName);
			_nameLabel.text = GameConfiguration.GetTranslation(NextAchievement.title);
			_descriptionLabel.text = string.Format(GameConfiguration.GetTranslation(NextAchievement.description), NextAchievement.requirement);
			// With a counter of 3 and a requirement of 10, the label reads "3/10" and the bar is
			// set to 30.
			SetProgress(_currentCount, NextAchievement.requirement);
			SetReward(_currentReward);
		}
	}

    private void UpdateReward()
    {
        // At the top level _currentReward is left as it was, since there is no next reward.
        if (!IsMaxLevel)
        {
            // Builds new reward objects so doubling changes only this copy, never the
            // configuration's own entries.
            _currentReward = NextAchievement.Reward.Select(reward => new AchievementRewardConfiguration
            {
                achievement_type = reward.achievement_type,
                level = reward.level,
                id = reward.id,
                item_count = reward.item_count,
                item_id = reward.item_id
            }).ToList();
            // Reapplies a doubling already paid for by an ad, so the amount stays doubled when the
            // card is rebuilt.
            if (IsBonusTaken())
            {
                DoubleDiamonds(_currentReward);
            }    
        }
    }
	
	private void SetProgress(int currentCount, int fullCount, bool maxLevel = false)
	{
	    if (maxLevel)
	    {
	        _progressLabel.gameObject.SetActive(false);
	        _progressMaxLabel.gameObject.SetActive(true);
        }
	    else
	    {
	        _progressLabel.gameObject.SetActive(true);
	        _progressMaxLabel.gameObject.SetActive(false);
            _progressLabel.text = currentCount + "/" + fullCount;    
	    }
	    // Converts to a percentage from 0 to 100 in floating point, so 3 of 10 gives 30 rather
	    // than 0.
	    _progress.SetCurrentValue(currentCount * 100f / fullCount);
	}
	
	private void SetReward(List<AchievementRewardConfiguration> reward)
	{
		// Shows the item_count of the diamonds entry and the experience entry of the given reward
		// list.
		_crystalLabel.text = Helpers.GetItemWithCount(reward, ItemConfiguration.ITEM_DIAMONDS).item_count.ToString();
		_experienceLabel.text = Helpers.GetItemWithCount(reward, ItemConfiguration.ITEM_EXP).item_count.ToString();
	}

	private bool CanTakeReward
	{
		get{ return GameManager.instance.achievementManager.CanTake(_achievementType, _currentCount);}
	}
	
	private bool IsMaxLevel
	{
		// Level 4 is the top level, matching the four stars.
		get{ return MaxTakenAchievement != null && MaxTakenAchievement.Configuration.level == 4;}
	}
					
	private UserAchievement MaxTakenAchievement
	{
		get{ return GameManager.instance.achievementManager.GetMaxTakenAchievement(_achievementType);}
	}
	
	private AchievementConfiguration NextAchievement
	{
		get{ return GameManager.instance.achievementManager.GetNextAchievement(_achievementType);}
	}

	/// <summary>
	/// The reward is granted before TakeAchievement moves NextAchievement on, so the current level's
	/// reward is the one paid out.
	/// </summary>
	public void OnTakeButton()
	{
	    GameManager.instance.gameState.AddItems(_currentReward, "Unknown", 0, false);
	    FlyingIcon.AnimateIcons(_currentReward, _takeButton.transform);
	    // Marks the level taken, so NextAchievement now returns the following level and UpdateCard
	    // rebuilds the reward for it.
	    GameManager.instance.achievementManager.TakeAchievement(NextAchievement);
		UpdateCard();
	    GameManager.instance.achievementManager.UpdateBuildingIndicator();
	}

	public void UpdateAdsButton()
	{
	    if (_adsButton.gameObject.activeSelf)
	    {
	        _adsButton.gameObject.SetActive(!IsBonusTaken() && AdsHelpers.CanDoublingBonus(_parentWindow.Placement));    
	    }
	}
	
	private void ShowAd()
	{
	    // DoubleAwardForAds is passed as the callback for the video.
	    AdsHelpers.PlayVideo(_parentWindow.Placement, DoubleAwardForAds);
	}

	private void DoubleAwardForAds()
	{
	    DoubleDiamonds(_currentReward);
	    SetReward(_currentReward);
        // Recording this level makes IsBonusTaken true, so later updates double the diamonds again
        // and keep the ad button hidden.
        GameManager.instance.gameState.AdsShowedForAchievement.Add(NextAchievement);
	    _adsButton.gameObject.SetActive(false);
        // Every card on the page re-checks its own ad button.
        _parentWindow.UpdateAdsButtons();
	}

	private void DoubleDiamonds(List<AchievementRewardConfiguration> rewards)
	{
	    // Single throws unless the list holds exactly one diamonds entry; 50 diamonds become 100.
	    rewards.Single(reward => reward.item_id == ItemConfiguration.ITEM_DIAMONDS).item_count *= 2;
	}

	/// <summary>
	/// Matches by type and level rather than reference, since NextAchievement is looked up anew on
	/// each call.
	/// </summary>
	private bool IsBonusTaken()
	{
	    return GameManager.instance.gameState.AdsShowedForAchievement
	        .Any(achievement => achievement.achievement_type == NextAchievement.achievement_type
	            && achievement.level == NextAchievement.level);
	}
}
