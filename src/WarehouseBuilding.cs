/*
 * Shows a warehouse whose visible model depends on its level, choosing one of five child models.
 * It also plays a random one-shot Spine animation on the current model every three to five
 * seconds. Awake caches the models, UpdateState switches them, and the Animate coroutine started
 * in Start uses whichever skeleton UpdateState last stored.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class WarehouseBuilding : Building
{	
	private GameObject _building;
	private GameObject _building2;
	private GameObject _building3;
	private GameObject _building4;
	private GameObject _building5;
	
	SkeletonAnimation _currentAnimationObject;
	
	public override void Awake()
	{
		base.Awake();
		
		_building = transform.Find("ScaleObject/Building").gameObject;
		_building2 = transform.Find("ScaleObject/Building2").gameObject;
		_building3 = transform.Find("ScaleObject/Building3").gameObject;
		_building4 = transform.Find("ScaleObject/Building4").gameObject;
		_building5 = transform.Find("ScaleObject/Building5").gameObject;

		// The warehouse uses the exclamation-style indicator.
		indicatorType = Indicator.EXCLAMATION_INDICATOR;
	}
	
	public override void Start()
	{
		base.Start();
		// Started once, the coroutine loops until the object is disabled or destroyed.
		StartCoroutine(Animate());
	}
	
	public override void OnClick (bool fromSwype= false, string swypeType="", int swypeItemId = 0)
	{
		base.OnClick(fromSwype, swypeType, swypeItemId);
		GameManager.instance.AdviceManager.TakeAdvice(Adviser.AdviceType.UpdateWarehouse, userBuilding.id);
		GameManager.instance.GUI.showWindow("StorageWindow");
	}
	
	public override void UpdateState()
	{
		base.UpdateState();
		int level = userBuilding.configuration.level;
		
		// Level bands: below 2 uses Building, 2–3 uses Building2, 4–5 uses Building3, 6–9 uses
		// Building4, and 10 or above uses Building5. Level 7, for example, shows Building4.
		if (level < 2)
		{
			// This branch leaves _currentAnimationObject unchanged, so it stays null at first and
			// Animate skips it.
			_building.SetActive(true);
			_building2.SetActive(false);
			_building3.SetActive(false);
			_building4.SetActive(false);
			_building5.SetActive(false);
		}
		else if (2 <= level && level < 4)
		{
			_building2.SetActive(true);
			_currentAnimationObject = _building2.GetComponent<SkeletonAnimation>();
			_building.SetActive(false);
			_building3.SetActive(false);
			_building4.SetActive(false);
			_building5.SetActive(false);
		}
		else if (4 <= level && level < 6)
		{
			_building3.SetActive(true);
			_currentAnimationObject = _building3.GetComponent<SkeletonAnimation>();
			_building.SetActive(false);
			_building2.SetActive(false);
			_building4.SetActive(false);
			_building5.SetActive(false);
		}
		else if (6 <= level && level < 10)
		{
			_building4.SetActive(true);
			_currentAnimationObject = _building4.GetComponent<SkeletonAnimation>();
			_building.SetActive(false);
			_building2.SetActive(false);
			_building3.SetActive(false);
			_building5.SetActive(false);
		}
		else
		{
			_building5.SetActive(true);
			_currentAnimationObject = _building5.GetComponent<SkeletonAnimation>();
			_building.SetActive(false);
			_building2.SetActive(false);
			_building3.SetActive(false);
			_building4.SetActive(false);
		}
	}

	IEnumerator Animate()
	{
		while(true)
		{
			if( _currentAnimationObject != null )
			{
				// The integer Random.Range excludes its upper bound, so this plays "animation1" or
				// "animation2" once on track 0.
				_currentAnimationObject.state.SetAnimation(0, "animation" + Random.Range(1, 3), false);
			}
			// The float Random.Range includes both ends, so the wait is between 3 and 5 seconds.
			yield return new WaitForSeconds(Random.Range(3.0f, 5.0f));
		}
	}
}
