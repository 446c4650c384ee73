/*
 * Keeps a list of inner objects and calls updatePositions once when the component starts.
 */
using UnityEngine;
using System.Collections.Generic;


public class AnimalPositioner : MonoBehaviour
{
    public List<GameObject> innerObjects;

    void Start()
    {
        updatePositions();
    }

    public void updatePositions()
    {
    }
}
