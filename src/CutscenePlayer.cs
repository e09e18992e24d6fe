/*
 * Plays a list of slides as a cutscene and then loads nextSceneName. Each slide fades the shared
 * CanvasGroup out, swaps sprite and subtitle, and starts the optional voiceover. It then fades
 * back in and holds for the voiceover length, or 2 s without one. Any key press stops the sequence
 * and loads the next scene at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

/// <summary>
/// One cutscene step; when a voiceover is set, it also decides how long the slide stays shown.
/// </summary>
[System.Serializable]
public class Slide
{
    public Sprite image;
    public AudioClip voiceover;
    [TextArea] public string subtitle;
}

public class CutscenePlayer : MonoBehaviour
{
    [Header("UI")]
    public Image backgroundImage;
    public Image slideImage;
    public CanvasGroup slideCanvasGroup;
    public TMP_Text subtitleText;

    [Header("Settings")]
    public Slide[] slides;
    public float fadeDuration = 0.5f;
    public string nextSceneName = "Game";

    private AudioSource audioSource;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();

        // Falls back to a CanvasGroup on slideImage, adding one if none exists, so fades always
        // have a target.
        if (slideCanvasGroup == null)
            slideCanvasGroup = slideImage.GetComponent<CanvasGroup>();
        if (slideCanvasGroup == null)
            slideCanvasGroup = slideImage.gameObject.AddComponent<CanvasGroup>();
    }

    void Start()
    {
        StartCoroutine(PlayCutscene());
    }

    IEnumerator PlayCutscene()
    {
        for (int i = 0; i < slides.Length; i++)
        {
            yield return StartCoroutine(FadeCanvasGroup(1f, 0f, fadeDuration));

            slideImage.sprite = slides[i].image;
            subtitleText.text = slides[i].subtitle;

            if (slides[i].voiceover != null)
            {
                audioSource.clip = slides[i].voiceover;
                audioSource.Play();
            }
            yield return StartCoroutine(FadeCanvasGroup(0f, 1f, fadeDuration));
            // A 3 s clip with fadeDuration 0.5 gives about 4 s per slide, with the voice starting
            // before the fade-in.
            yield return new WaitForSeconds(slides[i].voiceover != null ? slides[i].voiceover.length : 2f);
        }

        yield return StartCoroutine(FadeCanvasGroup(1f, 0f, fadeDuration));
        SceneManager.LoadScene(nextSceneName);
    }

    IEnumerator FadeCanvasGroup(float from, float to, float duration)
    {
        float t = 0f;
        while (t < 1f)
        {
            // With duration 0 the step is infinite, so the loop ends after one frame and the line
            // below snaps alpha to the target.
            t += Time.deltaTime / duration;
            slideCanvasGroup.alpha = Mathf.Lerp(from, to, t);
            yield return null;
        }
        slideCanvasGroup.alpha = to;
    }

    void Update()
    {
        if (Input.anyKeyDown)
        {
            StopAllCoroutines();
            SceneManager.LoadScene(nextSceneName);
        }
    }
}
