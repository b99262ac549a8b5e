/*
 * Declares a delegate that returns a Unity Object for a path and a type.
 */
using UnityEngine;
 
public delegate Object AssetLoaderDelegate(string path, System.Type type);
