/*
 * Serializable collider entry holding an id and an integer x, y position.
 */
using UnityEngine;
using System;

[Serializable]
public class ColliderData {
    public int id;
    public int x;
    public int y;
}
