/*
 * Wraps a single int in a UnityEngine.Object subclass, set by its constructor.
 */
using UnityEngine;

//存储单int被动性、
public class PassInt : Object
{
    public int value;
    public PassInt(int _i)
    {
        value = _i;
    }
}
