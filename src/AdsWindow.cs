/*
 * A reward window for the video placement "videoOnBalls" with three child states: play, prize and
 * no videos. Non-paying users start a video with Play, whose callback ShowReward draws a weighted
 * random reward; paying users go straight to the prize state when a video is available, and the
 * window closes when none is. TakeReward grants the pending reward and rechecks, and closing with
 * a reward still pending grants it first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AdsWindow : Window {
	public override string Placement { get { return "videoOnBalls"; } }

	private Text _header;
	private GameObject _statePlay;
	private GameObject _statePrize;
	private GameObject _stateNoVideo;

	private ItemWithCount _reward;
	private bool _rewardTaken;

	private void Awake() {
		_statePlay = transform.Find("StatePlay").gameObject;
		_statePrize = transform.Find("StatePrize").gameObject;
		_stateNoVideo = transform.Find("StateNoVideos").gameObject;
		_header = transform.Find("Header").GetComponent<Text> ();
	}

	public override void Init(object payload, System.Action callback) {
		base.Init(payload, callback);

		_header.text = SmartLocalization.LanguageManager.Instance.GetTextValue(!AdsHelpers.IsPayingUser() ? "video_ad_header" :"achievement_reward_button");

		// The reward counts as taken until ShowReward draws a prize, so closing before then grants
		// nothing.
		_rewardTaken = true;

		CheckAdsForVideos();
	}

	public void CheckAdsForVideos() {
		bool hasVideo = AdsHelpers.HasVideoToPlay(Placement);
		if (hasVideo && !AdsHelpers.IsPayingUser()) {
			_statePlay.SetActive(true);
			_statePrize.SetActive(false);
			_stateNoVideo.SetActive(false);
		} else if (hasVideo && AdsHelpers.IsPayingUser()) {
			ShowReward();
		} else if(AdsHelpers.IsPayingUser()){
			closeWindow(true);
		} else {
			_statePlay.SetActive(false);
			_statePrize.SetActive(false);
			_stateNoVideo.SetActive(true);
		}
	}

	public void ShowReward() {
		AdsConditionsConfiguration adsConfiguration = AdsHelpers.GetAdsCondition(
				AdsHelpers.AdsConditionParameters.Payer
				| AdsHelpers.AdsConditionParameters.Diamonds
				| AdsHelpers.AdsConditionParameters.LTV
				| AdsHelpers.AdsConditionParameters.Country
			);
		// Players who match no ads condition use reward group 1.
		int adsGroup = adsConfiguration == null ? 1 : adsConfiguration.reward_group;

		List<AdsRewardsConfiguration> rewardConfigurationForPlayer = GameConfiguration.adsRewards.list.Where(reward => reward.reward_group == adsGroup).ToList();
		Dictionary<int, float> weights = new Dictionary<int, float>();
		// Reward ids become the weight keys; two rows with the same id in one group make
		// Dictionary.Add throw.
		for (int i = 0; i < rewardConfigurationForPlayer.Count; i++) {
			weights.Add(rewardConfigurationForPlayer[i].id, rewardConfigurationForPlayer[i].weight);
		}
		int randomId = Helpers.GetRandomByWeight(weights);
		// The drawn id is looked up again in the group's rows to copy that row's item and count.
		_reward = new ItemWithCount {
			item_id = rewardConfigurationForPlayer.Where(reward => reward.id == randomId).ToList()[0].item_id,
			item_count = rewardConfigurationForPlayer.Where(reward => reward.id == randomId).ToList()[0].item_count
		};
		_statePrize.transform.Find("FlyingIcon").GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(_reward.item_id).IconName);
		_statePrize.transform.Find("FlyingIcon/Text").GetComponent<Text>().text = "+" + _reward.item_count;
		_rewardTaken = false;
		_statePlay.SetActive(false);
		_statePrize.SetActive(true);
		_stateNoVideo.SetActive(false);
	}

	public void Play() {
		AdsHelpers.PlayVideo(Placement, ShowReward);
	}

	public void TakeReward() {
		// This is set before granting, so the close that CheckAdsForVideos may trigger does not
		// grant the same reward a second time.
		_rewardTaken = true;
		GameState gameState = GameManager.instance.gameState;
		List<ItemWithCount> rewards = new List<ItemWithCount>();
		rewards.Add(_reward);
		gameState.AddItems(rewards, "Unknown");
		rewards = new List<ItemWithCount>();
		rewards.Add(_reward);
		FlyingIcon.AnimateIcons(rewards, _statePrize.transform.Find("FlyingIcon"));
		AdsHelpers.AfterReward();
		CheckAdsForVideos();
	}

	public override void closeWindow(bool immediately = false) {
		if (!_rewardTaken) {
			TakeReward();
			// TakeReward's recheck closes the window itself for a paying user with no video left.
			if (IsClosing || !gameObject.activeSelf) {
				return;
			}
		}
		base.closeWindow(immediately);
		// Video availability may have changed, so the flying chest is either started or sent back
		// to its start position.
		AdsChest.CheckConditions();
	}
}
