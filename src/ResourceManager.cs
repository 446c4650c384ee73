/// <summary>
/// Resource ids under the names MainGUI uses; decoration points are the beauty item.
/// </summary>
public static class ResourceManager
{
    public const int DECORATIONS_ID = ItemConfiguration.ITEM_BEAUTY;
}
