/*
 * Plays the chosen sound through the shared SoundManager whenever the button on the same object is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PlaySoundOnClick : MonoBehaviour {

    public SoundType sound;

    void Start()
    {
        Button button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        Garravel.MonoSingleton<SoundManager>.instance.PlaySound(sound);
    }
}
