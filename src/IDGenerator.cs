using UnityEngine;

//IDGenerator class for making unique ids
public static class IDGenerator
{
    /// <summary>
    /// Ids start at 101 and rise by one per call, for the whole editor session.
    /// </summary>
    private static int _id = 100;
    public static int Get()
    {
        _id++;
        return _id;
    }


}
