/*
 * Needs a method that takes a script, gets a method name by ref, and returns a MonoBehaviour.
 */
using UnityEngine;

public interface IGUIScriptSelector
{
    MonoBehaviour DrawScriptSelection(MonoBehaviour script, ref string method);
}
