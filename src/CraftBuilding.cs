/*
 * Runs a crafting building whose queued crafts live in userBuilding.crafts, each with a start and
 * a finish time. A click opens a recipe menu filtered to this building's group. Buying a recipe
 * calls StartCraft, which appends a craft that begins after the last queued one and starts a
 * looping Spine animation. Update watches for the queue to empty so it can stop the animation and
 * show a sleep indicator. Each frame it also rebuilds the list of finished crafts, which drives a
 * floating GUI indicator with up to six product icons; Awake creates that indicator under the
 * GUI's timer container.
 */
using Assets.CrossLink;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Linq;
using SmartLocalization;


public class CraftBuilding : Building {
    /// <summary>
    /// Number of product slots in the indicator prefab, named Product1 to Product6; ready crafts
    /// beyond this count are not shown.
    /// </summary>
    private const int PRODUCT_COUNT = 6;
    private GameObject[] _productObjects = new GameObject[PRODUCT_COUNT];
    private Image[] _productImages = new Image[PRODUCT_COUNT];

    /// <summary>
    /// True while at least one craft has a finish time still in the future; it also makes
    /// StartCraft queue new crafts behind the existing ones.
    /// </summary>
    private bool _isCrafting;
    private ZzzIndicator _zzzIndicator;
    private GameObject _readyCraftIndicator;

    private Spine.Unity.SkeletonAnimation _animation;
    private DepthPositioner _depthPositioner;

    /// <summary>
    /// Crafts whose finish time has passed, rebuilt from userBuilding.crafts on every indicator
    /// update.
    /// </summary>
    private List<UserCraft> _readyCrafts = new List<UserCraft>();

    private List<UserCraft> _previousReadyCrafts;

    /// <summary>
    /// Icons per recipe id, loaded once so the per-frame content refresh does not look them up
    /// again.
    /// </summary>
    private Dictionary<int, Sprite> _recipeIdSpriteCache = new Dictionary<int, Sprite>();

    public override void Awake() {
        base.Awake();
        // The building visual may sit under a scale object or directly under this transform.
        Transform building = transform.Find("ScaleObject/Building") ??
                             transform.Find("Building");
        _animation = building.gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
        _depthPositioner = GetComponent<DepthPositioner>();

        if (_readyCraftIndicator == null) {
            _readyCraftIndicator = CreateCraftIndicator();

            for (int i = 0; i < PRODUCT_COUNT; i++) {
                GameObject product = _readyCraftIndicator.transform.Find("Product" + (i + 1)).gameObject;
                _productObjects[i] = product;
                _productImages[i] = product.GetComponent<Image>();
            }
        }
    }

    /// <summary>
    /// A building restored while a craft is still running resumes the looping animation.
    /// </summary>
    public override void Start() {
        base.Start();
        int currentTime = Helpers.GetCurrentTime();
        for (int i = 0; i < userBuilding.crafts.Count; i++) {
            if (userBuilding.crafts[i].finish_time > currentTime) {
                _isCrafting = true;
                _animation.state.SetAnimation(0, "animation", true);
                break;
            }
        }

        UpdateReadyCraftIndicator();
    }

    public override void Update() {
        base.Update();

        // Rechecks every frame while crafting; once no craft finishes in the future, the animation
        // is cleared back to the setup pose.
        if (_isCrafting) {
            _isCrafting = false;
            
            int currentTime = Helpers.GetCurrentTime();
            for (int i = 0; i < userBuilding.crafts.Count; i++) {
                if (userBuilding.crafts[i].finish_time > currentTime) {
                    _isCrafting = true;    
                    break;
                }
            }

            if (!_isCrafting) {
                _animation.state.ClearTracks();
                _animation.state.SetEmptyAnimations(0);
                _animation.skeleton.SetToSetupPose();
            } else {
                SetZzzIndicator(false);
            }
        } else if (userBuilding.Finalized) {
			SetZzzIndicator(true);
        }

        UpdateReadyCraftIndicator();
    }

	public override void updateBuilding(bool onCreate = false) {
        base.updateBuilding(onCreate);
        UpdateReadyCraftIndicator();
	}

    private void UpdateReadyCraftIndicator() {
        FillReadyCrafts();

        var panel = GameManager.instance.GUI.Panels["Craft"].GetComponent<Panel>();
        // Hidden while the Craft panel is showing this same building, so the indicator does not
        // overlap its own panel.
        bool sameBuilding = panel.Building == this;
        _readyCraftIndicator.SetActive(HasReadyCraft && !sameBuilding);

        UpdateIndicatorPosition();
        UpdateIndicatorContent();
    }

    private void UpdateIndicatorContent() {
        for (int i = 0; i < PRODUCT_COUNT; i++) {
            // Slots fill in list order; with two ready crafts, slots 0 and 1 show icons and slots
            // 2 to 5 are turned off.
            if (i < _readyCrafts.Count) {
                _productObjects[i].SetActive(true);
                if (!_recipeIdSpriteCache.ContainsKey(_readyCrafts[i].recipe_id)) {
                    // The recipe id is passed as an item id to find the icon name.
                    Sprite sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(_readyCrafts[i].recipe_id).IconName);
                    _recipeIdSpriteCache.Add(_readyCrafts[i].recipe_id, sprite);
                }

                _productImages[i].sprite = _recipeIdSpriteCache[_readyCrafts[i].recipe_id];
            } else {
                _productObjects[i].SetActive(false);
            }
        }
    }

    private bool HasReadyCraft {
        get {
            return _readyCrafts.Count > 0;
        }
    }

    /// <summary>
    /// Anchors the indicator to the tutorial arrow point if set, else to the top corner point, else
    /// to the building itself. The chosen world point goes to screen space and then into the GUI's
    /// local space. Nothing is done while the indicator is hidden.
    /// </summary>
    private void UpdateIndicatorPosition() {
        if (!_readyCraftIndicator.activeSelf) {
            return;
        }

        Vector2 position;
        if (tutorialArrowPosition != null) {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GameManager.instance.GUI.transform as RectTransform,
                Camera.main.WorldToScreenPoint(tutorialArrowPosition.transform.parent.TransformPoint(tutorialArrowPosition.transform.localPosition)), Camera.main, out position);
        } else if (topCornerPosition != null) {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GameManager.instance.GUI.transform as RectTransform,
                Camera.main.WorldToScreenPoint(topCornerPosition.transform.parent.TransformPoint(topCornerPosition.transform.localPosition)), Camera.main, out position);
        }
        else {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GameManager.instance.GUI.transform as RectTransform,
                Camera.main.WorldToScreenPoint(transform.parent.TransformPoint(transform.localPosition)), Camera.main, out position);
        }

        _readyCraftIndicator.transform.localPosition = position;
    }

    private void OnDestroy() {
        // The indicator lives under the GUI, not under the building, so it goes with the building.
        Destroy(_readyCraftIndicator);
    }

    private GameObject CreateCraftIndicator() {
        GameObject go = Instantiate(Resources.Load("CraftPanel") as GameObject);
        go.SetActive(true);
        // Passing false keeps the prefab's local layout under the new GUI parent.
        go.transform.SetParent(GameManager.instance.GUI.timerIndicators.transform, false);
        // Clicking the indicator acts like touching the building, except at a friend's farm.
        go.GetComponent<Button>().onClick.AddListener(() => {
            if (!GameManager.instance.atFriendsFarm) {
                ProcessTouch();
            }
        });
        return go;
    }

    /// <summary>
    /// A craft counts as ready once the current time reaches its finish time; finished crafts stay
    /// in userBuilding.crafts until something else removes them.
    /// </summary>
    private void FillReadyCrafts() {
        int currentTime = Helpers.GetCurrentTime();
        _readyCrafts.Clear();
        for (int i = 0; i < userBuilding.crafts.Count; i++) {
            if (userBuilding.crafts[i].finish_time <= currentTime) {
                _readyCrafts.Add(userBuilding.crafts[i]);
            }
        }
    }
    
	/// <summary>
	/// Creates the sleep indicator on first use, placed half of 0.36 times sizeY above the
	/// building's origin (sizeY 4 gives 0.72). It registers the indicator's renderer with the depth
	/// positioner so it sorts with the building.
	/// </summary>
	private void SetZzzIndicator(bool isActive) {
        if (_zzzIndicator == null) {
			_zzzIndicator = Instantiate(Resources.Load<ZzzIndicator>("zzz"));
			_zzzIndicator.transform.parent = gameObject.transform;
            _zzzIndicator.transform.localPosition = new Vector3(0, sizeY * 0.36f / 2);
            _depthPositioner.innerRenderers.Add(_zzzIndicator.GetComponent<MeshRenderer>());
			_depthPositioner.updatePositions();
        }

        if (isActive) {
            _zzzIndicator.ShowIndicator();
        } else {
            _zzzIndicator.HideIndicator();
        }
        
	}

	public override void OnClick(bool fromSwype = false, string swypeType = "", int swypeItemId = 0) {
		base.OnClick(fromSwype, swypeType, swypeItemId);
		GameManager.instance.AdviceManager.TakeAdvice(Adviser.AdviceType.GetProduct, userBuilding.id);

		int level = GameManager.instance.gameState.getUserLevel();


		List<RecipeConfiguration> filteredRecipeConfigurationsList = new List<RecipeConfiguration>();

		BuildingConfiguration buildingConfiguration = GameConfiguration.GetBuilding(userBuilding.building_id);
		// Recipe ids linked to this building's group type; a recipe appears in the menu only if it
		// is linked here.
		List<int> buildingRecipesIds = GameConfiguration.recipeBuildingConfiguration.list.Where(delegate(RecipeBuildingConfiguration buildingRecipe)
		{
			return buildingRecipe.building_group_type == buildingConfiguration.group_type;
		}).Select(delegate(RecipeBuildingConfiguration buildingRecipe) {
			return buildingRecipe.recipe_id;
		}).ToList();

		
		List<RecipeConfiguration> sortedAllRecipesList = GameConfiguration.recipeConfiguration.list.Where(delegate(RecipeConfiguration recipeConfiguration)
		{
			return buildingRecipesIds.Contains(recipeConfiguration.id);
		}).OrderBy(delegate(RecipeConfiguration recipeConfiguration)
        {
            return recipeConfiguration.user_level;
        }).ToList();
        // Uses the same preview rule as the seed menu: every unlocked recipe plus the single
        // lowest-level locked one.
        bool lockedOneAdded = false;
        foreach (var recipeConfiguration in sortedAllRecipesList) {
            
            if (recipeConfiguration.user_level <= level) {
                filteredRecipeConfigurationsList.Add(recipeConfiguration);
            } else {
                if (!lockedOneAdded) {
                    filteredRecipeConfigurationsList.Add(recipeConfiguration);
                    lockedOneAdded = true;
                }
            }
        }

        filteredRecipeConfigurationsList = filteredRecipeConfigurationsList.OrderBy(delegate(RecipeConfiguration recipeConfiguration) {
            return recipeConfiguration.user_level;
        }).ToList();


	    PulseThisBuilding();
	    GameManager.instance.GUI.ShowCraftMenu(this, filteredRecipeConfigurationsList, delegate(object recipeConfigurationObject) {
	        // specific_1 of the building configuration acts as the slot limit; every entry in
	        // crafts counts against it, including finished crafts not yet collected.
	        if(userBuilding.crafts.Count < GameConfiguration.GetBuilding(userBuilding.building_id).specific_1){
	            ClickAnimation ();
	            RecipeConfiguration recipeConfiguration = (RecipeConfiguration)recipeConfigurationObject;
	            // The craft starts and the panel redraws only after the ingredients are paid for
	            // in the purchase callback.
	            GameManager.instance.gameState.TryToBuy<RecipeIngredientConfiguration>(GameConfiguration.GetRecipeCost(recipeConfiguration.id),
	            		"Craft", recipeConfiguration.id.ToString(), delegate {
	                StartCraft(recipeConfiguration);
	                GameManager.instance.GUI.Panels["Craft"].GetComponent<CraftPanel>().RedrawContents();
	            }, true, false, false, "startCraft");
	        } else {
	            GameManager.instance.GUI.ShowAnimTextMessage(transform.position, LanguageManager.Instance.GetTextValue("craft_no_space"));
	        }
	    });
	}

	/// <summary>
	/// Crafts run one after another: while crafting, a new craft starts at the latest finish time
	/// in the queue. Example: now is 1000, crafts finish at 1300 and 1500, and the recipe time is
	/// 200, giving start 1500 and finish 1700. When idle, the same craft starts at 1000 and
	/// finishes at 1200.
	/// </summary>
	public void StartCraft(RecipeConfiguration recipe) {
		int time = Helpers.GetCurrentTime();
		if(_isCrafting){
			for (int i = 0; i < userBuilding.crafts.Count; i++) {
				time = Mathf.Max(time, userBuilding.crafts[i].finish_time);
			}
		}
		UserCraft craft = new UserCraft();
		craft.recipe_id = recipe.id;
		craft.start_time = time;
		// TimeWithBonuses is the duration added to the start time.
		craft.finish_time = time + recipe.TimeWithBonuses;
		userBuilding.crafts.Add(craft);
		_isCrafting = true;
		_animation.state.SetAnimation(0, "animation", true);
	}
}
