/*
 * Runs a settings panel. Awake hides the panel, and Start sets the sound and music button sprites
 * from Prefs and selects menu background music. Each button handler plays a click sound before
 * acting. Showing activates the panel and then plays the show clip; hiding only plays the hide
 * clip, and the panel stays active until HideAnim_OnEnded is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsUI : MonoBehaviour
{
	[SerializeField]
	private GameObject ui;

	[SerializeField]
	private AnimationClip showClip;

	[SerializeField]
	private AnimationClip hideClip;

	[SerializeField]
	private Image soundBtnImg;

	[SerializeField]
	private Sprite soundOnSprite;

	[SerializeField]
	private Sprite soundOffSprite;

	[SerializeField]
	private Image musicBtnImg;

	[SerializeField]
	private Sprite musicOnSprite;

	[SerializeField]
	private Sprite musicOffSprite;

	private Animator anim;

	private void Awake()
	{
		anim = GetComponent<Animator>();
		ui.SetActive(false);
	}

	private void Start()
	{
		UpdateSoundBtn();
		UpdateMusicBtn();
		AudioManager.Instance.SetBGMusic(AudioManager.BGMusicType.MENU);
	}

	public void ShareBtn_OnClick()
	{
		AudioManager.Instance.PlayBtnSound();
		string body = "Hey, I'm playing this awesome Bubble Shooter game:";
		ShareManager.Instance.Share(body, true, string.Empty, string.Empty, "Share via...");
	}

	public void RateUsBtn_OnClick()
	{
		AudioManager.Instance.PlayBtnSound();
		AppStoreManager.Instance.OpenRatingPage();
	}

	public void SoundBtn_OnClick()
	{
		AudioManager.Instance.PlayBtnSound();
		AudioManager.Instance.ToggleSound();
		// The toggle runs first, so the icon reflects the newly stored setting.
		UpdateSoundBtn();
	}

	public void MusicBtn_OnClick()
	{
		AudioManager.Instance.PlayBtnSound();
		AudioManager.Instance.ToggleMusic();
		UpdateMusicBtn();
	}

	public void RemoveAdsBtn_OnClick()
	{
		AudioManager.Instance.PlayBtnSound();
	}

	public void RestoreIAPBtn_OnClick()
	{
		AudioManager.Instance.PlayBtnSound();
	}

	public void CloseBtn_OnClick()
	{
		AudioManager.Instance.PlayBtnSound();
		HideSettings();
	}

	public void ShowSettings()
	{
		ui.SetActive(true);
		// The clip is played by name, so the Animator needs a state with the same name as
		// showClip.
		anim.Play(showClip.name);
	}

	public void HideSettings()
	{
		// The panel remains active here; HideAnim_OnEnded deactivates it later.
		anim.Play(hideClip.name);
	}

	public void HideAnim_OnEnded()
	{
		ui.SetActive(false);
	}

	public void PlaySwooshSound()
	{
		AudioManager.Instance.PlaySwooshSound();
	}

	private void UpdateSoundBtn()
	{
		if (Prefs.Instance.IsSoundOn)
		{
			soundBtnImg.sprite = soundOnSprite;
		}
		else
		{
			soundBtnImg.sprite = soundOffSprite;
		}
	}

	private void UpdateMusicBtn()
	{
		if (Prefs.Instance.IsMusicOn)
		{
			musicBtnImg.sprite = musicOnSprite;
		}
		else
		{
			musicBtnImg.sprite = musicOffSprite;
		}
	}
}
