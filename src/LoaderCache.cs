/*
 * A ScriptableObject asset holding a float, an int array and a string-to-int dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoaderCache : ScriptableObject
{
    public float foo;
    public int[] sizes;
    public Dictionary<string, int> sizeCache = new Dictionary<string, int>();
    void Start()
    {
    }

    void Update()
    {
    }
}
