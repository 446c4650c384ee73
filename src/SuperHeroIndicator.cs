using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Side-bar indicator of the hero who brought the current super order: shown while one waits on
/// the player's own farm, with the hero's portrait and name.
/// </summary>
public class SuperHeroIndicator : MonoBehaviour
{
    public Image portrait;
    public Text label;

    private int _heroId;

    public void Check()
    {
        UserOrder superOrder = GameManager.instance.atFriendsFarm ? null : GameManager.instance.gameState.ordersHolder.list.FirstOrDefault(order => order.IsSuper);
        gameObject.SetActive(superOrder != null);
        if (superOrder != null)
        {
            ShowHero(Helpers.GetHeroId(superOrder.result));
        }
    }

    /// <summary>A hero arrives with a new super order and plays its entrance.</summary>
    public void AnimateEntrance(int heroId, int rewardsCount)
    {
        gameObject.SetActive(true);
        ShowHero(heroId);
        var animator = GetComponent<Animator>();
        if (animator) animator.Play("SuperHeroEntrance");
    }

    /// <summary>Sets the hero's name again, as after a language change.</summary>
    public void UpdateLabel()
    {
        if (_heroId != 0)
        {
            label.text = GameConfiguration.GetTranslation(GameConfiguration.heroConfiguration.dict[_heroId].name);
        }
    }

    private void ShowHero(int heroId)
    {
        _heroId = heroId;
        portrait.sprite = GameManager.instance.GetImage("tab_her_" + heroId + "_i");
        UpdateLabel();
    }
}
