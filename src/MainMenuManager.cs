/*
 * Runs the main menu: it loads saved volume and sensitivity into the sliders and writes each
 * slider change to PlayerPrefs. It opens and closes the settings panel through animator triggers,
 * and starts or quits the game.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    [Header("UI Panels")]
    public GameObject settingsPanel;

    [Header("Animator")]
    public Animator anim;

    [Header("Settings UI")]
    public Slider volumeSlider;
    public Slider sensitivitySlider;

    public AudioClip menuMusic;
    void Start()
    {
        float savedVol = PlayerPrefs.GetFloat("Volume", 1f);
        float savedSens = PlayerPrefs.GetFloat("MouseSensitivity", 1f);
        volumeSlider.value = savedVol;
        AudioListener.volume = savedVol;
        sensitivitySlider.value = savedSens;

        anim.GetComponent<Animator>();

        // Listeners are added after the sliders are filled, so loading the saved values doesn't
        // run the handlers.
        volumeSlider.onValueChanged.AddListener(OnVolumeChanged);
        sensitivitySlider.onValueChanged.AddListener(OnSensitivityChanged);

        ShowMain();
    }

    public void PlayGame()
    {
        // Loads by name, so the scene must be listed in the build settings.
        SceneManager.LoadScene("Akt");
    }

    public void OpenSettings()
    {
        settingsPanel.SetActive(true);
        anim.SetTrigger("Open");
    }

    public void CloseSettings()
    {
        // Slider changes are already in PlayerPrefs; this writes them to disk.
        PlayerPrefs.Save();
        anim.SetTrigger("Clouse");
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    void OnVolumeChanged(float value)
    {
        AudioListener.volume = value;
        PlayerPrefs.SetFloat("Volume", value);
    }

    void OnSensitivityChanged(float value)
    {
        PlayerPrefs.SetFloat("MouseSensitivity", value);
    }

    private void ShowMain()
    {
         settingsPanel.SetActive(false);
    }
}
