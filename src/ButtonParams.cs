/*
 * Groups a button's position, target object, method name, argument, four other ButtonParams links
 * and its UI controls.
 */
using UnityEngine;

public class ButtonParams
{
	public Vector3 position;
	
	public GameObject gameObjSelf;
	public string method;
	public object args;

	public ButtonParams wObj;
	public ButtonParams sObj;
	public ButtonParams aObj;
	public ButtonParams dObj;

	public UIButton commonButton;
	public UIRadioBtn radioButton;
}
