/*
 * Declares an empty class, RawIOMsg, that holds no fields or methods.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class RawIOMsg
{

}
