/*
 * Plays audio clips through three AudioSources on one persistent object, chosen by the strings
 * "ts", "bgm" and "se"; only the "ts" source is routed to the serialized mixer group. Awake keeps
 * the first instance as Instance and destroys later copies. Start then loads the three volumes
 * from GlobalSettingController, and UpdateVolume can replace them later. The name-based PlayAudio
 * looks clips up in a static array.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class AudioController : MonoBehaviour
{
    /// <summary>
    /// Static so the name-based PlayAudio can read it; Awake assigns it on every instance,
    /// including a copy that then destroys itself.
    /// </summary>
    private static AudioClip[] allAudioClips;

    public static AudioController Instance { get; private set; }

    [SerializeField] private AudioMixerGroup tsAudioMixer;
    [SerializeField] private AudioClip[] audioClips;

    private AudioSource tsAudio;
    private AudioSource bgmAudio;
    private AudioSource seAudio;

    void Awake()
    {
        allAudioClips = audioClips;
        if (Instance == null)
        {
            Instance = this;
            tsAudio = gameObject.AddComponent<AudioSource>();
            bgmAudio = gameObject.AddComponent<AudioSource>();
            seAudio = gameObject.AddComponent<AudioSource>();
            // This half volume holds only until Start replaces it with the saved setting.
            bgmAudio.volume = 0.5f;
            tsAudio.outputAudioMixerGroup = tsAudioMixer;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // The sources are created only on the kept instance; a later copy, for example from
            // loading a scene that contains one, removes its whole object.
            Destroy(gameObject);
        }
    }




    private void Start()
    {
        //load volume from setting
        var setting = GlobalSettingController.GetInstance();

        tsAudio.volume = setting.GetVol(VolType.Ts);
        bgmAudio.volume = setting.GetVol(VolType.Bgm);
        seAudio.volume = setting.GetVol(VolType.Se);
    }

    public void UpdateVolume(float bgm, float se, float ts)
    {
        tsAudio.volume = ts;
        bgmAudio.volume = bgm;
        seAudio.volume = se;
    }

    /// <summary>
    /// A type string other than the four cases stops nothing; "all" stops every source.
    /// </summary>
    public void StopAudio(string type)
    {
        switch (type)
        {
            case "ts":
                tsAudio.Stop();
                break;
            case "bgm":
                bgmAudio.Stop();
                break;
            case "se":
                seAudio.Stop();
                break;
            case "all":
                tsAudio.Stop();
                bgmAudio.Stop();
                seAudio.Stop();
                break;
        }
    }

    /// <summary>
    /// Returns null when no clip has that name or the type is not one of the three strings. Calling
    /// Stop before Play restarts the clip from its beginning even if it was already playing.
    /// </summary>
    public AudioSource PlayAudio(string type, string name, bool loop = false)
    {
        // An exact name match is needed, and with duplicate names the earlier array entry wins.
        var clip = allAudioClips.FirstOrDefault(x => x.name == name);

        if (clip != null)
        {
            AudioSource source;

            switch (type)
            {
                case "ts":
                    source = tsAudio;
                    break;
                case "bgm":
                    source = bgmAudio;
                    break;
                case "se":
                    source = seAudio;
                    break;
                default:
                    return null;
            }

            source.clip = clip;
            source.loop = loop;
            source.Stop();
            source.Play();

            return source;
        }
        else
        {
            Debug.Log($"clip not found: {name}, type: {type}");
            return null;
        }
    }

    /// <summary>
    /// A looping clip replaces and restarts the source's main clip. A non-looping clip goes through
    /// PlayOneShot, which layers it over whatever that source is already playing.
    /// </summary>
    public void PlayAudio(string type, AudioClip clip, bool loop = false)
    {
        AudioSource source = null;
        switch (type)
        {
            case "ts":
                source = tsAudio;
                break;
            case "bgm":
                source = bgmAudio;
                break;
            case "se":
                source = seAudio;
                break;
            default:
                return;
        }

        source.clip = clip;
        source.loop = loop;
        if (loop) 
        { 
            source.Stop();
            source.Play(); 
        }
        else source.PlayOneShot(clip);
    }


}
