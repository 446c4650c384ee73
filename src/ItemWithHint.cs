using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A picture of an item, building or animal that shows a hint when pressed: the given text, or
/// else the shown thing's name.
/// </summary>
public class ItemWithHint : MonoBehaviour, IPointerDownHandler
{
    private string _hint;
    private RectTransform _rectTransform;

    public void Init(object item, RectTransform rectTransform)
    {
        Init(item, null, rectTransform);
    }

    public void Init(object item = null, string hintText = null, RectTransform rectTransform = null)
    {
        _hint = hintText ?? GameConfiguration.GetTranslation(NameOf(item));
        _rectTransform = rectTransform;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        GameManager.instance.GUI.ShowAnimTextMessage(_rectTransform.position, _hint);
    }

    private static string NameOf(object item)
    {
        switch (item)
        {
            case BuildingConfiguration building: return building.name;
            case AnimalConfiguration animal: return animal.name;
            default: return ((ItemConfiguration)item).name;
        }
    }
}
