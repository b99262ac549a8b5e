/// <summary>
/// Declares a callback that receives one IKeyFocusable control and returns nothing.
/// </summary>
public delegate void EZKeyboardCommitDelegate(IKeyFocusable control);
