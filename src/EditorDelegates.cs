/*
 * Declares two string-returning delegates: one takes a string, the other a Unity Object.
 */
using UnityEngine;
 
public delegate string GUIDFromPathDelegate(string guid);
public delegate string GetAssetPathDelegate(Object asset);
