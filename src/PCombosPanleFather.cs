/*
 * Holds two GameObject references set in the Inspector; no behaviour.
 */
using UnityEngine;

public class PCombosPanleFather : MonoBehaviour {
    public GameObject infoMother;

    public GameObject infoMotherParent;
}
