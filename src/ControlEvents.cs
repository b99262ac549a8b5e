/*
 * Declares an input callback that gets a POINTER_INFO by reference, so handlers can change it.
 */
using UnityEngine;

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
