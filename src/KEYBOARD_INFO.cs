/*
 * Settings bundle for an on-screen keyboard: type, autocorrect, multiline, secure and alert flags.
 */
using UnityEngine;

public struct KEYBOARD_INFO
{
	public iPhoneKeyboardType type;
	public bool autoCorrect;
	public bool multiline;
	public bool secure;
	public bool alert;
	public bool hideInput;
	public int insert;
}
