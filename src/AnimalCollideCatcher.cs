/*
 * Holds a reference to an Animal, assignable from the Unity inspector.
 */
using UnityEngine;


public class AnimalCollideCatcher : MonoBehaviour
{
    public Animal animal;
}
