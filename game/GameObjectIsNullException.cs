/*
 * A parameterless exception type that adds nothing to System.Exception.
 */
using System;

public class GameObjectIsNullException : System.Exception
{
    public GameObjectIsNullException() : base () { }
}
