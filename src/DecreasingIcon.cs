using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what was just paid: for each item an icon with "-count" over the paying object, which
/// removes itself after a moment.
/// </summary>
public class DecreasingIcon : MonoBehaviour
{
    private const float LIFETIME = 1f;

    public static void AnimateIcons<T>(List<T> items, Transform initiatorTransform) where T : ItemWithCount
    {
        Vector3 position = Helpers.ConvertLocalGUIPointInObjectToOtherObject(initiatorTransform.parent, initiatorTransform.localPosition, GameManager.instance.GUI.gameObject);
        foreach (T item in items)
        {
            var icon = new GameObject("DecreasingIcon").AddComponent<DecreasingIcon>();
            icon.transform.SetParent(GameManager.instance.GUI.transform, false);
            icon.transform.localPosition = position;
            icon.gameObject.AddComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(item.item_id).IconName);

            var count = new GameObject("Text").AddComponent<Text>();
            count.transform.SetParent(icon.transform, false);
            count.text = "-" + item.item_count;

            Destroy(icon.gameObject, LIFETIME);
        }
    }
}
