/*
 * Keeps this object, and whatever it carries, alive across scene loads.
 */
using UnityEngine;

public class Managers : MonoBehaviour
{
    public void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
