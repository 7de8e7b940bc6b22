/*
 * Joins its arguments with spaces, so ("a", 3) gives "a 3 ", and logs through Unity in the editor
 * and to standard output elsewhere.
 */
using UnityEngine;
using System;

public class Trace
{
    public static void Log(params object[] args)
    {
        string log = string.Empty;
        foreach(object o in args)
            log += o + " ";
        if (Application.isEditor)
            Debug.Log(log);
        else
            Console.WriteLine(log + "\n");
    }
}
