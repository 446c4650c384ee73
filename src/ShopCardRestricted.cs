/*
 * Card references like ShopCard, but with a restriction text in place of the price.
 */
using UnityEngine;
using UnityEngine.UI;


public class ShopCardRestricted : MonoBehaviour
{
    public ShopInfoCard infoCard;
    public Text buildingName;
    public Image image;
    public GameObject infoContainer;
    public GameObject labelNew;
    public Text restriction;
    public Text buildignCount;
}
