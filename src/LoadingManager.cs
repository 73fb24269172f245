using UnityEngine;

/// <summary>
/// Kept across scenes by Loader; nothing calls more than Instance.
/// </summary>
public class LoadingManager : Singleton<LoadingManager>
{
}
