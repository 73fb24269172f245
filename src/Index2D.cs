/*
 * Holds a pair of integer indices, i and j, in one mutable object.
 */
using UnityEngine;

/// <summary>
/// A class, not a struct, so assignments share one instance; both fields start at zero.
/// </summary>
public class Index2D {
     public int i;
     public int j;
}
