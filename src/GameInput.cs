/*
 * Answers touch and mouse input through one pointer index, so callers never branch on the device.
 * Every method switches on Application.platform. On iPhone, Android and WP8 players the index
 * selects an active touch and is checked against Input.touchCount first. Every other platform,
 * listed or not, falls to the default branch, where the index is a mouse button number or is
 * ignored. Pressed and released states last only one frame in Unity, so these methods give the
 * right answer only when polled each frame from Update or LateUpdate.
 */
using UnityEngine;

public class GameInput
{
    /// <summary>
    /// These nested static classes hold only int constants, so they act as named values and cannot
    /// be instantiated.
    /// </summary>
    public static class GameAction { public const int FIRE = 0; }
    public static class Button { public const int ButtonA = 0; public const int ButtonB = 1; }
    public static class CONTROL_INDEX { public const int SELECT = 0; }

    /// <summary>
    /// True while pointer idx stays down. On touch platforms only the Moved and Stationary phases
    /// count, so the frame a touch begins returns false here and OnPressed reports it instead.
    /// Input.GetMouseButton is already true on the press frame.
    /// </summary>
    public static bool OnHeld(int idx)
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
            case RuntimePlatform.WP8Player:
                // An index at or past the active touch count means there is no such finger this
                // frame, and returning false keeps GetTouch from being called with an out-of-range
                // index.
                if (idx < Input.touchCount)
                {
                    return Input.GetTouch(idx).phase == TouchPhase.Moved || Input.GetTouch(idx).phase == TouchPhase.Stationary;
                }
                return false;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
            default:
                return Input.GetMouseButton(idx);
        }
    }

    /// <summary>
    /// True only in the frame pointer idx goes down: touch phase Began, or GetMouseButtonDown.
    /// </summary>
    public static bool OnPressed(int idx)
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
            case RuntimePlatform.WP8Player:
                if (idx < Input.touchCount)
                {
                    return Input.GetTouch(idx).phase == TouchPhase.Began;
                }
                return false;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
            default:
                return Input.GetMouseButtonDown(idx);
        }
    }

    /// <summary>
    /// True only in the frame pointer idx is lifted; a touch that ends with phase Canceled is not
    /// reported here.
    /// </summary>
    public static bool OnReleased(int idx)
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
            case RuntimePlatform.WP8Player:
                if (idx < Input.touchCount)
                {
                    return Input.GetTouch(idx).phase == TouchPhase.Ended;
                }
                return false;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
            default:
                return Input.GetMouseButtonUp(idx);
        }
    }

    /// <summary>
    /// Screen position in pixels. A missing finger yields Actor.INVALID_POS for callers to compare
    /// against. On other platforms the mouse position is returned whatever idx is, and its z is
    /// dropped by the conversion to Vector2.
    /// </summary>
    public static Vector2 GetMousePoint(int idx)
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
            case RuntimePlatform.WP8Player:
                if (idx < Input.touchCount)
                {
                    return Input.GetTouch(idx).position;
                }
                return Actor.INVALID_POS;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
            default:
                return Input.mousePosition;
        }
    }

    /// <summary>
    /// Touch movement since the previous frame. Mouse platforms return Vector2.zero, while a
    /// missing finger returns Actor.INVALID_POS rather than zero.
    /// </summary>
    public static Vector2 GetTouchDeltaPosition(int idx)
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
            case RuntimePlatform.WP8Player:
                if (idx < Input.touchCount)
                {
                    return Input.GetTouch(idx).deltaPosition;
                }
                return Actor.INVALID_POS;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
            default:
                return Vector2.zero;
        }
    }

    /// <summary>
    /// Returns 0 both for a missing finger and on non-touch platforms, so a caller cannot tell
    /// those cases apart from a real zero reading.
    /// </summary>
    public static float GetTouchDeltaTime(int idx)
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
            case RuntimePlatform.WP8Player:
                if (idx < Input.touchCount)
                {
                    return Input.GetTouch(idx).deltaTime;
                }
                return 0f;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
            default:
                return 0f;
        }
    }
}
