/*
 * Runs in the first scene and creates each manager prefab only when its singleton Instance is
 * null. Returning to this scene therefore leaves existing managers alone instead of creating
 * copies. An event system prefab is added the same way when none is current, so UI input works.
 * Checks run in Awake, ahead of any Start in the scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This class loads all managers in first scene
/// </summary>
public class Loader : MonoBehaviour 
{
	#region SerializeField & Private Variables

	[SerializeField]
	private GameObject levelLoader;
	[SerializeField]
	private GameObject popupManager;
	[SerializeField]
	private GameObject audioManager;
	[SerializeField]
	private GameObject prefsManager;
	[SerializeField]
	private GameObject loadingManager;
    [SerializeField]
    private GameObject shareManager;
    [SerializeField]
    private GameObject appStoreManager;
    [SerializeField]
    private GameObject adsManager;
    [SerializeField]
    private GameObject bubbleShooterSettingsManager;
    [SerializeField]
    private GameObject eventSystemPrefab;

	#endregion

	#region Unity Callbacks

	private void Awake()
	{
		if (LevelLoader.Instance == null) 
		{
			Instantiate (levelLoader);
		}

		if (PopupManager.Instance == null) 
		{
			Instantiate (popupManager);
		}

		if (AudioManager.Instance == null) 
		{
			Instantiate (audioManager);
		}

		if (Prefs.Instance == null) 
		{
			Instantiate (prefsManager);
		}

		if (LoadingManager.Instance == null) 
		{
			Instantiate (loadingManager);
		}

        if (ShareManager.Instance == null)
        {
            Instantiate(shareManager);
        }

        if (AppStoreManager.Instance == null)
        {
            Instantiate(appStoreManager);
        }

        if (AdsManager.Instance == null)
        {
            Instantiate(adsManager);
        }

        if (BubbleShooterSettingsManager.Instance == null)
        {
            Instantiate(bubbleShooterSettingsManager);
        }

        if (EventSystem.current == null)
        {
            Instantiate(eventSystemPrefab);
        }

	}

	#endregion
}
