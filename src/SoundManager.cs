/*
 * Static sound player backed by a single MonoBehaviour with two AudioSources: one plays looping
 * background music and one plays one-shot effects. Every public call creates that instance on
 * first use. Creation adds the component to a new object, whose Awake stores the instance and adds
 * both sources, and then puts the object under a root that persists across scene loads. Clips are
 * loaded from Resources by name and cached. Music fades run as coroutines on the instance, and
 * each later play or stop call cancels a fade in progress. The mute flag is stored in PlayerPrefs
 * and applied through the global AudioListener volume.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
  static SoundManager instance;
  static AudioSource bgm;
  static AudioSource sfx;
  static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
  public static string bgmPlayingClip = string.Empty;
  public static float bgmSettingVolume = 1;
  public static float sfxSettingVolume = 1;

  public static bool isMute
  {
    get
    {
      return PlayerPrefs.GetInt("Mute", 0) == 1 ? true : false;
    }
    set
    {
      PlayerPrefs.SetInt("Mute", value ? 1 : 0);
      // Mute silences all audio through the listener, not through the two sources, so the volume
      // settings are kept.
      AudioListener.volume = value ? 0 : 1;
    }
  }

  void Awake()
  {
    instance = this;
    // Applies the stored mute flag at startup, since the listener volume is not saved between
    // runs.
    AudioListener.volume = isMute ? 0 : 1;
    bgm = gameObject.AddComponent<AudioSource>();
    sfx = gameObject.AddComponent<AudioSource>();
  }
  
  public static void StopBGM(float fadeTime = 2)
  {
    if (instance == null) CreateInstance();
    instance.StopAllCoroutines();
    // A fade leaves the music playing at zero volume; only a fadeTime of 0 actually pauses it.
    if (fadeTime != 0)
      instance.StartCoroutine(FadeSound(bgm, bgm.volume, 0, fadeTime));
    else {
      bgm.Pause();
    }
  }

  public static void PlayBGM(string name, float fadeTime = 2)
  {
    if (instance == null) CreateInstance();
    instance.StopAllCoroutines();
    bgmPlayingClip = name;
    // The clip comes from the cache; a name with no matching resource gives a null clip.
    bgm.clip = GetClip(name);
    bgm.loop = true;
    bgm.Play();
    if (fadeTime != 0)
      instance.StartCoroutine(FadeSound(bgm, 0, bgmSettingVolume, fadeTime));
    else bgm.volume = bgmSettingVolume;
  }

  public static void PlaySFX(string name)
  {
    if (instance == null) CreateInstance();
    // The volume is set on each call so that changes to sfxSettingVolume take effect on the next
    // effect.
    sfx.volume = sfxSettingVolume;
    sfx.PlayOneShot(GetClip(name));
  }

  public static void PlaySFX(AudioClip clip)
  {
    if (instance == null) CreateInstance();
    sfx.volume = sfxSettingVolume;
    sfx.PlayOneShot(clip);
  }

  static IEnumerator FadeSound(AudioSource source, float from, float to, float duration)
  {
    source.volume = from;
    float timeStep = 0.1f;
    // With a duration of 2, this gives 20 steps of (to - from) / 20, one every 0.1 s; a duration
    // under 0.1 gives zero steps, so the volume only jumps to from.
    int step = (int)(duration / timeStep);
    float volumeStep = (to - from) / step;
    while (step > 0)
    {
      source.volume += volumeStep;
      step--;
      yield return new WaitForSeconds(timeStep);
    }
  }

  static AudioClip GetClip(string name)
  {
    if (!clips.ContainsKey(name))
      clips[name] = Resources.Load<AudioClip>(name);
    return clips[name];
  }

  static void CreateInstance()
  {
    System.Type type = typeof(SoundManager);
    var go = new GameObject(type.ToString());
    // AddComponent runs Awake at once, so instance and both sources exist when this returns.
    go.AddComponent(type);

    // Groups the manager under a shared root object, creating the root if none exists with this
    // name; the root is what persists.
    string dataName = "[ELVIVIA]";
    var data = GameObject.Find(dataName);
    if (data == null)
      data = new GameObject(dataName);
    go.transform.parent = data.transform;
    Object.DontDestroyOnLoad(data);
  }
}
