/*
 * Keeps the music and sound-effect volumes in step with two flags saved in PlayerPrefs, and with
 * on/off indicator children under two toggle objects. On first run, Awake sets both flags to "Yes"
 * and then applies them. ToggleMusic and ToggleSoundEffects each flip one flag, save it, and apply
 * the same volume and indicator changes that Awake does. Muting sets volume to 0 rather than
 * stopping a source, so a playing source keeps playing silently. Other scripts reach the class
 * through the static _instance, which Awake assigns.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Plain assignment in Awake, so if several instances exist, the last one to wake is the one
    /// stored.
    /// </summary>
    public static SoundManager _instance;

    /// <summary>
    /// The music channel is muted on its own flag, apart from the three effect sources below.
    /// </summary>
    public AudioSource mainMusicSource;

    public AudioSource coinsSource;
    public AudioSource groundFruitSource;
    public AudioSource UISource;

    [Space]
    public AudioClip moneyClip;
    public AudioClip btnClip;
    public AudioClip groundFruitStartDragClip;
    public AudioClip fruitProduceClip;
    public AudioClip fruitCollectGrassClip;
    public AudioClip pop1;
    public AudioClip pop2;
    public AudioClip pop3;

    /// <summary>
    /// Each toggle object needs at least four children: child 2 is shown while its setting is on
    /// and child 3 while it is off.
    /// </summary>
    public GameObject toggleSoundGameojbect;
    public GameObject toggleMusicGameobject;
    public GameObject toggleNotificationGameobejct;

    void Awake()
    {
        _instance = this;

        // A missing marker key does not equal "Yes", so on first launch both music and sound start
        // switched on.
        if (PlayerPrefs.GetString("IsCheckingForSoundsForFirstTime") != "Yes")
        {
            PlayerPrefs.SetString("IsCheckingForSoundsForFirstTime", "Yes");
            PlayerPrefs.SetString("IsMusicOn", "Yes");
            PlayerPrefs.SetString("IsSoundOn", "Yes");
        }

        if (PlayerPrefs.GetString("IsMusicOn") == "Yes")
        {
            // Volume 1 is full level and 0 silences the source without stopping playback.
            mainMusicSource.volume = 1;

            toggleMusicGameobject.transform.GetChild(2).gameObject.SetActive(true);
            toggleMusicGameobject.transform.GetChild(3).gameObject.SetActive(false);
        }
        else
        {
            mainMusicSource.volume = 0;

            toggleMusicGameobject.transform.GetChild(2).gameObject.SetActive(false);
            toggleMusicGameobject.transform.GetChild(3).gameObject.SetActive(true);
        }

        // All sound effects share one flag, so the coin, fruit and UI sources always change volume
        // together.
        if (PlayerPrefs.GetString("IsSoundOn") == "Yes")
        {
            coinsSource.volume = 1;
            groundFruitSource.volume = 1;
            UISource.volume = 1;

            toggleSoundGameojbect.transform.GetChild(2).gameObject.SetActive(true);
            toggleSoundGameojbect.transform.GetChild(3).gameObject.SetActive(false);
        }
        else
        {
            coinsSource.volume = 0;
            groundFruitSource.volume = 0;
            UISource.volume = 0;

            toggleSoundGameojbect.transform.GetChild(2).gameObject.SetActive(false);
            toggleSoundGameojbect.transform.GetChild(3).gameObject.SetActive(true);
        }
    }

    public void ToggleMusic()
    {
        // The saved flag, not a field, decides the current state. Any value other than "Yes"
        // counts as off, so this branch turns music on.
        if (PlayerPrefs.GetString("IsMusicOn") == "Yes")
        {
            PlayerPrefs.SetString("IsMusicOn", "No");
            mainMusicSource.volume = 0;

            toggleMusicGameobject.transform.GetChild(2).gameObject.SetActive(false);
            toggleMusicGameobject.transform.GetChild(3).gameObject.SetActive(true);
        }
        else
        {
            PlayerPrefs.SetString("IsMusicOn", "Yes");
            mainMusicSource.volume = 1;

            toggleMusicGameobject.transform.GetChild(2).gameObject.SetActive(true);
            toggleMusicGameobject.transform.GetChild(3).gameObject.SetActive(false);
        }
    }

    public void ToggleSoundEffects()
    {
        if (PlayerPrefs.GetString("IsSoundOn") == "Yes")
        {
            PlayerPrefs.SetString("IsSoundOn", "No");
            coinsSource.volume = 0;
            groundFruitSource.volume = 0;
            UISource.volume = 0;

            toggleSoundGameojbect.transform.GetChild(2).gameObject.SetActive(false);
            toggleSoundGameojbect.transform.GetChild(3).gameObject.SetActive(true);
        }
        else
        {
            PlayerPrefs.SetString("IsSoundOn", "Yes");
            coinsSource.volume = 1;
            groundFruitSource.volume = 1;
            UISource.volume = 1;

            toggleSoundGameojbect.transform.GetChild(2).gameObject.SetActive(true);
            toggleSoundGameojbect.transform.GetChild(3).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Assigning the clip and calling Play restarts the source, so a new coin sound cuts off any
    /// clip still playing on coinsSource.
    /// </summary>
    public void PlayACoinSoundClip(AudioClip clip)
    {
        coinsSource.clip = clip;
        coinsSource.Play();
    }

    /// <summary>
    /// Same pattern as the coin source, on a separate source so fruit sounds and coin sounds do not
    /// cut each other off.
    /// </summary>
    public void PlayGroundFruitClip(AudioClip clip)
    {
        groundFruitSource.clip = clip;
        groundFruitSource.Play();
    }
}
