/*
 * Holds references to a shop card's UI parts for other code to fill; it has no logic.
 */
using UnityEngine;
using UnityEngine.UI;


public class ShopCard : MonoBehaviour
{
    public ShopInfoCard infoCard;
    public Text buildingName;
    public Image image;
    public Text price;
    public Image priceIcon;
    public GameObject infoContainer;
    public GameObject labelNew;
    public Text stored;
    public Text forFree;
    public Text buildignCount;
}
