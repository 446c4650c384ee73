/*
 * Picks three special offer packs at random: one from action type 5, then two from different
 * action types drawn from 6, 7 and 8, plus 9 once the user level is 15 or above. It also resets
 * the record of bought offers. GetRandomPack returns null for an empty list, and that null is
 * added to the result as it is.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialOffersGenerator : MonoBehaviour {

    public const int PACK_COUNT = 3;

    private const int FIRST_OFFER_TYPE = 5;
    private const int MINE_OFFER_TYPE = 9;

   
    public SpecialOffersGenerator()
    {
    }

    // Generates special offers list

    public static List<ItemPackConfiguration> Generate()
    {
        List<ItemPackConfiguration> packs = new List<ItemPackConfiguration>();

        List<ItemPackConfiguration> possiblePacks = GameConfiguration.GetItemPacksWithActionTypes(FIRST_OFFER_TYPE);
        packs.Add(GetRandomPack(possiblePacks));

        // remaining types
        List<int> types;

        // exclude mine pack
        types = new List<int>() 
        {
            6,
            7,
            8
        };

        var canShowMinePack = GameManager.instance.gameState.getUserLevel(-1,false) >= 15;
        if (canShowMinePack)
        {
            types.Add(MINE_OFFER_TYPE);
        }

        int r = UnityEngine.Random.Range(0, types.Count);
        possiblePacks = GameConfiguration.GetItemPacksWithActionTypes(types[r]);
        packs.Add(GetRandomPack(possiblePacks));

        // Removing the first pick before the second draw keeps the two offers on different action
        // types: types 6, 7, 8 and 9 drawing 7 leave 6, 8 and 9.
        types.RemoveAt(r);
        r = UnityEngine.Random.Range(0, types.Count);
        possiblePacks = GameConfiguration.GetItemPacksWithActionTypes(types[r]);
        packs.Add(GetRandomPack(possiblePacks));

        // Each new set starts with an empty list of bought offers.
        GameManager.instance.gameState.boughtSpecialOffers = new List<int>();
        return packs;
    }

    private static ItemPackConfiguration GetRandomPack(List<ItemPackConfiguration> possiblePacks)
    {
        if (possiblePacks.Count == 0)
        {
            return null;
        }

        int r = UnityEngine.Random.Range(0, possiblePacks.Count);
        return possiblePacks[r];
    }
}
