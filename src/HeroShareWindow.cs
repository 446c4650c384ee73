using System;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// Presents a hero: portrait, name and greeting. The payload is a hero id (the hero a super order
/// brought: the greeting's words) or a UserHeroQuest (what the hero asks for: the quest text of
/// the building's sub type, and the building's icon).
/// </summary>
public class HeroShareWindow : Window
{
    public Image heroImage;
    public Text heroName;
    public Text title;
    public Text message;
    public Image buildingImage;

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);

        UserHeroQuest quest = payload as UserHeroQuest;
        HeroConfiguration hero = GameConfiguration.heroConfiguration.dict[quest != null ? quest.hero_id : (int)payload];
        heroImage.sprite = GameManager.instance.GetImage(hero.image);
        heroName.text = GameConfiguration.GetTranslation(hero.name);
        title.text = GameConfiguration.GetTranslation(hero.greeting_title);
        message.text = GameConfiguration.GetTranslation(hero.greeting_text);

        buildingImage.gameObject.SetActive(quest != null);
        if (quest != null)
        {
            BuildingConfiguration building = GameConfiguration.buildings.dict[quest.building_id];
            message.text = GameConfiguration.GetTranslation(GameConfiguration.buildingQuestConfiguration.list.First(q => q.sub_type == building.sub_type).text);
            buildingImage.sprite = GameManager.instance.GetImage(building.IconName);
        }
    }
}
