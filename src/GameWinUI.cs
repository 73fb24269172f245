using UnityEngine;

/// <summary>
/// Base of the game win popups: the panel starts hidden and shows with its clip.
/// </summary>
public class GameWinUI : MonoBehaviour
{
    #region Private & SerializeField Variables

    [SerializeField]
    private GameObject ui;
    [SerializeField]
    private AnimationClip showClip;

    private Animator anim;

    #endregion

    #region Private Methods

    private void Awake()
    {
        anim = GetComponent<Animator>();

        ui.SetActive(false);
    }

    #endregion

    #region Public Methods

    public void ShowGameWinUI()
    {
        ui.SetActive(true);

        anim.Play(showClip.name);
    }

    #endregion
}
