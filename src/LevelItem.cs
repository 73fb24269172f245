using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One entry of the level list: its number, its background and its click action.
/// </summary>
public class LevelItem : MonoBehaviour
{
    [SerializeField]
    private Text levelTxt;
    [SerializeField]
    private Image backgroundImg;
    [SerializeField]
    private Button button;

    public void Init(string text, Sprite background, UnityAction onClick)
    {
        levelTxt.text = text;
        backgroundImg.sprite = background;
        button.onClick.AddListener(onClick);
    }
}
