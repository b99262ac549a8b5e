/// <summary>
/// Declares a callback that receives one IUIObject and returns nothing.
/// </summary>
public delegate void EZValueChangedDelegate(IUIObject obj);
