/*
 * Builds the puzzle level grid at start and scrolls it toward the furthest unlocked level. Every
 * level item is created from a prefab with a locked or unlocked background and a click callback.
 * Clicks start a level only if LevelLoader reports it unlocked.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionUI : MonoBehaviour 
{
	#region Private & SerializeField Variables

	[SerializeField]
	private ScrollRect levelsScrollRect;
	[SerializeField]
	private GameObject levelsList;
	[SerializeField]
	private GameObject levelItemPrefab;
	[SerializeField]
	private Sprite lockedLvlBG;
	[SerializeField]
	private Sprite unlockedLvlBG;
	[SerializeField]
	private Sprite selectedLvlBG;

	#endregion

	#region Private Methods

	private void Awake()
	{
	}

	private void Start()
	{
		// The list must be built before scrolling, since the scroll position depends on the grid's
		// contents.
		UpdateLevelsList();

		ScrollToCurrentLvl();
	}

	private void UpdateLevelsList()
	{
		for (int i = 0; i < levelsList.transform.childCount; i++) 
		{
			// Destroy is deferred to the end of the frame, so childCount stays fixed while this
			// loop runs.
			Destroy(levelsList.transform.GetChild(i).gameObject);
		}

		for (int i = 1; i <= LevelLoader.Instance.TotalLevels; i++) 
		{
			GameObject lvlItemGO = Instantiate(levelItemPrefab, levelsList.transform);

			LevelItem lvlItem = lvlItemGO.GetComponent<LevelItem>();

			if (lvlItem != null) 
			{
                // Copied into a loop-local variable so each click lambda captures its own level
                // number.
                int levelNumber = i;

                Sprite bg = lockedLvlBG;

				if (LevelLoader.Instance.IsLevelUnlocked(levelNumber)) 
				{
					bg = unlockedLvlBG;
				}

                // The selectedLvlBG sprite is not used here; only locked or unlocked backgrounds
                // are assigned.
                lvlItem.Init (levelNumber.ToString(), bg, () => OnLevelClicked (levelNumber));
			}
		}
	}
	
	private void OnLevelClicked(int levelNumber)
	{
		if (LevelLoader.Instance.IsLevelUnlocked(levelNumber)) 
		{
			AudioManager.Instance.PlayBtnSound ();

			LevelLoader.Instance.StartLevelsGame (levelNumber);
		}
	}

	private void ScrollToCurrentLvl()
	{
		int constraintCount = levelsList.GetComponent<GridLayoutGroup> ().constraintCount;

		int lockedLvl = LevelLoader.Instance.LastUnlockedLvl() - 1;

		int totalLvls = LevelLoader.Instance.TotalLevels - 1;

		// Integer division gives column indices before converting to float: with 2 rows, last
		// unlocked 5 and 10 levels, (4/2)/(9/2) = 2/4 = 0.5.
		float targetIndex = (lockedLvl / constraintCount) * 1f / (totalLvls / constraintCount);

		// Lerp from 1 to 0 maps the fraction onto the scroll position, so 0.5 gives a normalized
		// position of 0.5.
		float targetValue = Mathf.Lerp(1f, 0f, targetIndex);

		levelsScrollRect.horizontalNormalizedPosition = targetValue;
	}

	#endregion

	#region UI Methods

	public void BackBtn_OnClick()
    {
		AudioManager.Instance.PlayBtnSound ();

        LevelLoader.Instance.GoToMainMenu();
    }

	public void UnlockLevelsBtn_OnClick()
	{
		AudioManager.Instance.PlayBtnSound ();
	}

	#endregion
}
