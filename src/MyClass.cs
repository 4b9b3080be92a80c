/*
 * Holds a single method that returns a fixed marker string.
 */
using UnityEngine;
public class MyClass
{
    public MyClass() { }

    public string test()
    {
        return "MyClass DLL!!!!";
    }
}
