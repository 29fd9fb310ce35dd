/*
 * A single instance shows or hides the menu panel. Along with the panel it hides or shows the
 * rocket's sprite and sets timeScale to 0 or 1. It also mutes or unmutes the music and SFX mixer
 * groups. The colour of each toggle's image serves as its on/off state.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class MainMenuUI : MonoBehaviour
{
    /// <summary>
    /// Awake keeps the first instance, and any later one destroys its own game object.
    /// </summary>
    public static MainMenuUI Singleton {get; private set;}

    public Transform menu;
    public AudioMixer mixer;
    public Image musicImage;
    public Image sfxImage;

    void Awake()
    {
        if (Singleton == null){
            Singleton = this;
        }
        else
        {
            print("ЧЁЁЁЁЁЁЁЁЁЁЁЁЁЁЁЁЁЁ");
            Destroy(gameObject);
        }
    }

    void Start()
    {
    }

    public void ToggleMusic()
    {
        // White means on. Any other colour is treated as off and is switched back to on.
        if(musicImage.color == Color.white)
        {
            // -80 dB is the lowest level an AudioMixer takes, which silences the group.
            mixer.SetFloat("MusicVolume",-80);
            musicImage.color = Color.gray;
        }
        else
        {
            mixer.SetFloat("MusicVolume",0);
            musicImage.color = Color.white;
        }
    }
    public void ToggleSFX()
    {
        if(sfxImage.color == Color.white)
        {
            mixer.SetFloat("SFXVolume",-80);
            sfxImage.color = Color.gray;
        }
        else
        {
            mixer.SetFloat("SFXVolume",0);
            sfxImage.color = Color.white;
        }
    }
    public void StartGame()
    {
        menu.gameObject.SetActive(false);
        // Rocket.FixedUpdate does nothing while the sprite is disabled, so enabling it is what
        // lets the rocket play.
        Rocket.Singleton.GetComponent<SpriteRenderer>().enabled = true;
        Time.timeScale = 1;
    }

    public void OpenMenu()
    {
        menu.gameObject.SetActive(true);
        // Hiding the sprite also zeroes the rocket's input and physics control.
        Rocket.Singleton.GetComponent<SpriteRenderer>().enabled = false;
        Time.timeScale = 0;
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}
