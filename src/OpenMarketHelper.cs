/*
 * Opens the app's Android store page through a market: URI.
 */
using UnityEngine;

public class OpenMarketHelper {
    public static void OpenApp () {
        Application.OpenURL ("market://details?id=com.talrinix.game.free.superfarmers");
    }
}
