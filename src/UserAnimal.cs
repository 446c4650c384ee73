using System;

/// <summary>
/// An animal in an animal building: hungry until fed, eating until finish_time, then fat until
/// its product is collected, which zeroes the times again.
/// </summary>
[Serializable]
public class UserAnimal: BaseIdClass
{
	public int animal_id;
	public int city_building_id;
	public int start_time;
	public int finish_time;

	public bool isHungry
	{
		get { return finish_time == 0; }
	}

	public bool isEating
	{
		get { return finish_time > Helpers.GetCurrentTime(); }
	}

	public bool isFat
	{
		get { return finish_time != 0 && !isEating; }
	}
}
