/*
 * Keeps one persistent audio object with two sources. The first AudioSource component plays
 * effects and the second plays music. Each frame it sets each source's volume to full or silent
 * from the Settings toggles. Other code plays a one-shot effect through PlaySingle on the shared
 * instance.
 */
using UnityEngine;

[DisallowMultipleComponent()]
public class AudioManager : MonoBehaviour
{

    public static AudioManager instance;

    public AudioClip cardSlide, cardTrick, slap, applause, sad_trombone, explosion, distributeCards, pageTurn;

    public AudioSource efxSource, musicSource;

    // Start is called before the first frame update
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }

        // GetComponents returns the sources in component order, so the object needs at least two
        // AudioSource components.
        efxSource = GetComponents<AudioSource>()[0];
        musicSource = GetComponents<AudioSource>()[1];
    }

    // Update is called once per frame
    void Update()
    {
        if (FindObjectOfType<Settings>().effectsOnOff)
        {
            efxSource.volume = 1;
        }
        else
        {
            efxSource.volume = 0;
        }

        if (FindObjectOfType<Settings>().musicOnOff)
        {
            musicSource.volume = 1;
        }
        else
        {
            musicSource.volume = 0;
        }


    }

    public void PlaySingle(AudioClip clip)
    {
        efxSource.clip = clip;
        efxSource.Play();
    }
}
