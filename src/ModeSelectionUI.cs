/*
 * Drives the mode selection panel. It is shown and hidden with animation clips, and it routes to
 * either puzzle level selection or a survival game. For survival, a saved current score above zero
 * shows the panel instead of starting at once. OKClick then carries the saved run forward and
 * NOClick clears it. Both save through GameData before starting.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModeSelectionUI : MonoBehaviour 
{
	#region Private & SerializeField Variables

	[SerializeField]
	private GameObject ui;
	[SerializeField]
	private AnimationClip showClip;
	[SerializeField]
	private AnimationClip hideClip;

	private Animator anim;

	#endregion

	#region Private Methods

	private void Awake()
	{
		anim = GetComponent<Animator> ();

		// The panel starts hidden; ShowModeSelection activates it before playing its show clip.
		ui.SetActive (false);
	}

	private void Start()
	{
	}

	#endregion

	#region UI Methods


	public void PuzzleBtn_OnClick()
	{
		AudioManager.Instance.PlayBtnSound ();

		LevelLoader.Instance.GoToLevelSelection ();
	}

	public void SurvivalBtn_OnClick()
	{
		AudioManager.Instance.PlayBtnSound ();

        // Loads saved values into GameData, so the currentScore checked next reflects the last
        // saved survival run.
        GameData.instance.LoadScore();
        

        if (GameData.instance.currentScore > 0)
        {
            ShowModeSelection();

        }
        else
        {
            LevelLoader.Instance.StartSurvivalGame();
        }

	}

	public void NOClick()
	{
        // Keeps best score and opened level unchanged but zeroes the current score, sets flag "N"
        // and empties bubble types.
        GameData.instance.bestScoreIn = GameData.instance.bestScore;
        GameData.instance.currentScoreIn = 0;
        GameData.instance.flagIn = "N";
		GameData.instance.bubbleTypeIn = string.Empty;
        GameData.instance.openedLevelIn = GameData.instance.openedLevel;
        GameData.instance.SaveScore();
        LevelLoader.Instance.StartSurvivalGame();

	}
	public void OKClick()
	{
		// Carries the saved current score and bubble types into the next run with flag "Y".
		GameData.instance.bestScoreIn = GameData.instance.bestScore;
		GameData.instance.currentScoreIn = GameData.instance.currentScore;
		GameData.instance.flagIn = "Y";
        GameData.instance.openedLevelIn = GameData.instance.openedLevel;
		GameData.instance.bubbleTypeIn = GameData.instance.bubbleType;
        GameData.instance.SaveScore();
        LevelLoader.Instance.StartSurvivalGame();
        
	}

	public void CloseBtn_OnClick()
	{
		AudioManager.Instance.PlayBtnSound ();

		HideModeSelection ();
	}

	public void ShowModeSelection()
	{
		ui.SetActive (true);
		anim.Play (showClip.name);
	}

	public void HideModeSelection()
	{
		// Only starts the hide clip; the panel stays active until HideAnim_OnEnded deactivates it.
		anim.Play (hideClip.name);
	}

	public void HideAnim_OnEnded()
	{
		ui.SetActive (false);
	}

	public void PlaySwooshSound()
	{
		AudioManager.Instance.PlaySwooshSound ();
	}

	#endregion
}
