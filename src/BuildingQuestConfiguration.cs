/*
 * Plain data row pairing a building sub_type with a hero_id and two texts.
 */
using System;

[Serializable]
public class BuildingQuestConfiguration : BaseIdClass
{
    public int sub_type;
    public int hero_id;
    public string text;
    public string text2;
}
