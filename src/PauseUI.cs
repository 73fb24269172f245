/*
 * Controls the pause panel. ShowPauseUI runs the given pause callback and stores the resume
 * callback. Every exit path except AGameOverBackBtn_OnClick later invokes that stored callback.
 * The restart button's listener is replaced at runtime with a puzzle variant or a survival
 * variant. The survival variant also writes a fresh run to GameData. The home button saves the
 * current survival state when the score is positive.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PauseUI : MonoBehaviour
{
    #region Private & SerializeField Variables

    [SerializeField]
    private GameObject ui;
    [SerializeField]
    private AnimationClip showClip;
    [SerializeField]
    private AnimationClip hideClip;
    [SerializeField]
    private Button restartBtn;

    private Animator anim;
    /// <summary>
    /// Set by ShowPauseUI; the methods that call it depend on ShowPauseUI having run first.
    /// </summary>
    private System.Action resumeAction;

    #endregion

    #region Private Methods

    private void Awake()
    {
        anim = GetComponent<Animator>();

        ui.SetActive(false);
    }

    private void Start()
    {
    }

    #endregion

    #region Public Methods

    public void ShowPauseUI(System.Action pauseAction, System.Action resumeAction)
    {
        ui.SetActive(true);

        anim.Play(showClip.name);

        pauseAction();

        // Stored so that closing, restarting or leaving can undo the pause later.
        this.resumeAction = resumeAction;
    }

    public void HidePauseUI()
    {
        anim.Play(hideClip.name);
    }

    public void HideAnim_OnEnded()
    {
        ui.SetActive(false);

        // Resuming waits until here, not the Resume button press, so gameplay restarts only once
        // the panel is hidden.
        resumeAction();
    }

    #endregion

    #region UI Methods

    public void ResumeBtn_OnClick()
    {
        AudioManager.Instance.PlayBtnSound();

        HidePauseUI();
    }

    public void SetRestartBtnAction(UnityAction action)
    {
        // Removes earlier listeners so repeated setup doesn't stack several restart actions.
        restartBtn.onClick.RemoveAllListeners();

        restartBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayBtnSound();

            // The game is resumed before the restart action runs.
            resumeAction();

            action();
        });
    }

	//survival restart btn will be done seperately as had to save some stuff
	public void SetSRestartBtnAction(UnityAction action)
	{
		restartBtn.onClick.RemoveAllListeners ();

		restartBtn.onClick.AddListener (() => 
		{
			AudioManager.Instance.PlayBtnSound ();

			resumeAction ();

			action ();

			// After restarting, the saved survival run is reset: current score 0, flag "N", no
			// bubble types, with best score and opened level kept.
			GameData.instance.bestScoreIn = GameData.instance.bestScore;
			GameData.instance.currentScoreIn = 0;
            GameData.instance.flagIn = "N";
			GameData.instance.bubbleTypeIn = string.Empty;
			GameData.instance.openedLevelIn = GameData.instance.openedLevel;
			GameData.instance.SaveScore();
		});
	}

    public void HomeBtn_OnClick()
    {

		// Reads the score from the text of the scene object named "Value".
		int score = int.Parse(GameObject.Find ("Value").GetComponent<Text>().text);

        if(score > 0)
        {
            Transform bubblesHolder = GameObject.Find("BubblesHolder").transform;

            System.Text.StringBuilder bubbleTypes = new System.Text.StringBuilder();

            foreach (Transform t in bubblesHolder) {
                // Each child's bubble type is followed by a comma, e.g. types 1 and 3 give "1,3,".
                bubbleTypes.Append (t.GetComponent<Bubble> ().BubbleType +",");
            }

            GameData.instance.bestScoreIn = GameData.instance.bestScore;
            GameData.instance.currentScoreIn = score;
            GameData.instance.openedLevelIn = GameData.instance.openedLevel;
			// Unlike the restart paths, flagIn is not set here.
			GameData.instance.bubbleTypeIn = bubbleTypes.ToString ();
            GameData.instance.SaveScore();
        }
        

        AudioManager.Instance.PlayBtnSound();
        LevelLoader.Instance.GoToMainMenu();
        // Resumes after requesting the scene change, so the paused state doesn't carry into the
        // menu.
        resumeAction();
    }
    public void ABackBtn_OnClick()
    {
		AudioManager.Instance.PlayBtnSound ();

        LevelLoader.Instance.GoToLevelSelection();

        resumeAction();
    }

	public void AGameOverBackBtn_OnClick()
	{
		AudioManager.Instance.PlayBtnSound ();

		// No resumeAction here, so it does not depend on ShowPauseUI having been called.
		LevelLoader.Instance.GoToLevelSelection();

	}

    public void AHomeBtn_OnClick()
    {
		AudioManager.Instance.PlayBtnSound ();

        LevelLoader.Instance.GoToMainMenu();

        resumeAction();
    }

	public void PlaySwooshSound()
	{
		AudioManager.Instance.PlaySwooshSound ();
	}

    #endregion
}
