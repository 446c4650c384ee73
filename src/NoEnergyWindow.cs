/*
 * Shows two energy numbers from a List<int> payload: index 0 is drawn as the amount held and index
 * 1 as the amount needed.
 */
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class NoEnergyWindow : Window
{
    Text _haveCount;
    Text _needCount;
    Button _okButton;

    void Awake()
    {
        _haveCount = transform.Find("F-energy/TextHave").GetComponent<Text>();
        _needCount = transform.Find("F-energy/TextNeed").GetComponent<Text>();
        _okButton = transform.Find("GreenButton").GetComponent<Button>();

    }

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);
        // The payload must be a List<int> with at least two entries. Any other type throws on the
        // cast, and a shorter list throws when it is indexed.
        List<int> parameters = (List<int>) payload;

        _haveCount.text = parameters[0].ToString();
        _needCount.text = parameters[1].ToString();



    }

}
