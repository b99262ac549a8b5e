/// <summary>
/// Callbacks that load an asset by path and type and resolve a path from a GUID string.
/// </summary>
public delegate UnityEngine.Object LoadAssetDelegate(string path, System.Type type);
public delegate string PathFromGUIDDelegate(string path);
