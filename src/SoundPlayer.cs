/*
 * Central player for background music, ambient sounds and effects. Awake keeps one static instance
 * and indexes each inspector list of AudioSources by object name. Start applies the saved music
 * and sound settings, using the player's own state when at a friend's farm, and fades the current
 * background in. Update runs that fade. The enable switches mute sources by setting volume to 0 or
 * 1, and the Play helpers map game events, animals, buildings and tools to named effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class SoundPlayer : MonoBehaviour {

    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject.
    /// </summary>
    public static SoundPlayer instance;

    public AudioSource currentBackground;

    public List<AudioSource> background;
    public List<AudioSource> ambient;
    public List<AudioSource> effects;

    public bool effectsEnabled = true;
    public bool musicEnabled = true;

    private bool volumeIsChanging;
    private bool volumeChangingUp;
    /// <summary>
    /// Seconds passed in the current fade; reset to 0 when the fade ends.
    /// </summary>
    private float currentTime;

    public const float CHANGE_VOLUME_TIME = 1f;

    Dictionary<string, AudioSource> backgroundDict = new Dictionary<string, AudioSource>();
    Dictionary<string, AudioSource> ambientDict = new Dictionary<string, AudioSource>();
    Dictionary<string, AudioSource> effectsDict = new Dictionary<string, AudioSource>();

    void Awake()
    {
        // Destroy takes effect at the end of the frame, so the rest of Awake still runs for a
        // duplicate and fills its own dictionaries.
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);

        foreach (AudioSource audio in background)
        {
            // Keys are GameObject names, so if two sources share a name only the later one can be
            // reached.
            backgroundDict[audio.name] = audio;
        }

        foreach (AudioSource audio in ambient)
        {
            ambientDict[audio.name] = audio;
        }

        foreach (AudioSource audio in effects)
        {
            effectsDict[audio.name] = audio;
        }
    }

    // Use this for initialization
    void Start ()
    {
        if (GameManager.instance.atFriendsFarm)
        {
            SetMusicEnabled(GameManager.instance.myGameStateAtFriend.MusicEnabled);
            SetSoundsEnabled(GameManager.instance.myGameStateAtFriend.SoundsEnabled);
        }
        else
        {
            SetMusicEnabled(GameManager.instance.gameState.MusicEnabled);
            SetSoundsEnabled(GameManager.instance.gameState.SoundsEnabled);
        }

        if (musicEnabled)
        {
            FadeVolume();
        }
    }
	
	// Update is called once per frame
	void Update () {

        if (volumeIsChanging)
        {
            if (currentTime <= CHANGE_VOLUME_TIME)
            {
                currentTime += Time.deltaTime;
                // Mathf.Lerp starts from the current volume each frame, so the change eases toward
                // the target rather than moving linearly. Once currentTime reaches
                // CHANGE_VOLUME_TIME (one second), t clamps to 1 and the volume lands on the
                // target.
                currentBackground.volume = Mathf.Lerp(currentBackground.volume, volumeChangingUp ? 1 : 0, currentTime / CHANGE_VOLUME_TIME);
            }
            else
            {
                // Setting the exact end value and resetting the timer lets the next FadeVolume
                // start from zero elapsed time.
                currentBackground.volume = volumeChangingUp ? 1 : 0;
                currentTime = 0;
                volumeIsChanging = false;
            }
        }
    }

    public void FadeVolume(bool up = true)
    {
        volumeIsChanging = true;
        volumeChangingUp = up;

        // The volume first jumps to the opposite end, so a fade-in starts from silence and a
        // fade-out from full volume, whatever the level was before.
        currentBackground.volume = up ? 0 : 1;
    }

    public void SetMusicEnabled(bool value)
    {
        musicEnabled = value;
        // A fade under way would raise the muted track again.
        if (!value)
            volumeIsChanging = false;

        // Every background source is set, not only currentBackground, and the value is also
        // written to alwaysMyGameState.
        background.ForEach(audioSource=>audioSource.volume = value ? 1 : 0);

        GameManager.instance.alwaysMyGameState.MusicEnabled = value;
    }

    public void SetSoundsEnabled(bool value)
    {
        effectsEnabled = value;

        ambient.ForEach(audioSource => audioSource.volume = value ? 1 : 0);
        effects.ForEach(audioSource => audioSource.volume = value ? 1 : 0);

        GameManager.instance.alwaysMyGameState.SoundsEnabled = value;
    }

    public void PlayEffect(string soundName, bool isLooped = false)
    {
        // With effects off nothing plays and no warning is logged, even for unknown names.
        if (!effectsEnabled)
            return;

        if (effectsDict.ContainsKey(soundName))
        {
            // loop is set on every call, so a one-shot play clears looping on a source that
            // PlayTruckWait left looping.
            effectsDict[soundName].loop = isLooped;
            effectsDict[soundName].Play();
        }
        else
        {
            Debug.LogWarning("No sound effect " + soundName);
        }
    }

    public void StopEffect(string soundName)
    {
        // StopEffect does not check effectsEnabled, so the looping motor can still be stopped
        // after effects are turned off.
        if (effectsDict.ContainsKey(soundName))
        {
            effectsDict[soundName].Stop();
        }
        else
        {
            Debug.LogWarning("No sound effect " + soundName);
        }
    }

    public void PlayPutSound()
    {
        PlayEffect("posadka");
    }

    public void PlayHarvestSound()
    {
        PlayEffect("sbor");
    }

    public void PlayBoat()
    {
        PlayEffect("boat");
    }

    public void PlayAnimalSound(int animal_id)
    {
        switch (animal_id)
        {
            case 1:
                // Random.Range with int arguments excludes the upper bound, so it returns 0 or 1
                // and each variant plays about half the time.
                if (Random.Range(0,2) != 0)
                {
                    PlayEffect("cow2");
                }
                else
                {
                    PlayEffect("cow1");
                }
                break;
            case 2:
                PlayEffect("chicken");
                break;
            case 3:
                if (Random.Range(0,2) != 0)
                {
                    PlayEffect("sheep2");
                }
                else
                {
                    PlayEffect("sheep1");
                }
                break;
            case 4:
                if (Random.Range(0,2) != 0)
                {
                    PlayEffect("pig2");
                }
                else
                {
                    PlayEffect("pig1");
                }
                break;
        }
    }

    public void PlayBuildingSound(BuildingConfiguration building)
    {
        // Several group_type values share one sound. Any value not listed falls back to the
        // building type, where only trees and trash play a sound and everything else stays silent.
        switch (building.group_type)
        {
            case 210:
            case 211:
            case 212:
                PlayEffect("chicken_ferm");
                break;
            case 200:
            case 201:
            case 202:
                PlayEffect("cowshed");
                break;
            case 230:
                PlayEffect("pigs2_ferm");
                break;
            case 300:
            case 310:
                PlayEffect("zavod_kormov");
                break;
            case 60:
            case 560:
                PlayEffect("jewelry");
                break;
            case 221:
            case 220:
                PlayEffect("sheeps");
                break;
            case 540:
                PlayEffect("Saw_bench");
                break;
            case 580:
                // This key includes a file extension, so it only matches an AudioSource whose
                // object name also ends in ".wav".
                PlayEffect("Sokovij.wav");
                break;
            case 1216:
            case 1219:
                PlayEffect("pen");
                break;
            case 1207:
            case 1211:
                PlayEffect("stone");
                break;
            case 1224:
            case 1225:
                PlayEffect("stone");
                break;
            case 1234:
            case 1235:
            case 1236:
            case 1237:
            case 1242:
                PlayEffect("stone");
                break;
            case 1226:
            case 1227:
                PlayEffect("pen");
                break;
            case 440:
                PlayEffect("sewing machine");
                break;
            case 430:
                PlayEffect("distaff");
                break;
            case 1208:
            case 1221:
                PlayEffect("stone");
                break;
            case 480:
                PlayEffect("kuzn");
                break;
            case 410:
            case 550:
                PlayEffect("dairy");
                break;
            case 450:
                PlayEffect("food");
                break;
            case 490:
            case 520:
            case 570:
            case 590:
            case 4000:
                PlayEffect("confectionery");
                break;
            case 10:
            case 500:
                PlayEffect("house");
                break;
            case 420:
            case 600:
                PlayEffect("sahar");
                break;
            case 400:
            case 470:
                PlayEffect("hleb");
                break;
            case 510:
            case 530:
            case 610:
                PlayEffect("laboratory");
                break;
            default:
                switch (building.type)
                {
                    case BuildingConfiguration.BUILDING_TYPE_TREE:
                    case BuildingConfiguration.BUILDING_TYPE_TRASH:
                        PlayEffect("tree");
                        break;
                }
                break;
        }
    }

    public void PlayFanfar()
    {
        PlayEffect("fanfar");
    }

    public void PlayOrderHouse()
    {
        PlayEffect("Center_zakazov");
    }

    public void PlayMoney()
    {
        PlayEffect("money");
    }

    public void PlayButtonUp()
    {
        PlayEffect("finish");
    }

    public void PlayButtonDown()
    {
        PlayEffect("start");
    }

    public void PlayTrashSound(int item_id)
    {
        // Only the three listed tools play a sound; other item ids are ignored.
        switch (item_id)
        {
            case ItemConfiguration.ITEM_AXE:
                PlayEffect("axe");
                break;
            case ItemConfiguration.ITEM_SAW:
                PlayEffect("saw");
                break;
            case ItemConfiguration.ITEM_PICK:
                PlayEffect("pick");
                break;
        }
    }

    public void PlayStarSound()
    {
        PlayEffect("star");
    }

    public void PlayTruckStart()
    {
        PlayEffect("auto_starter");
    }

    public void PlayTruckGo()
    {
        PlayEffect("auto_go");
    }

    public void PlayTruckFinish()
    {
        PlayEffect("finish_auto");
    }

    public void PlayTruckWait()
    {
        // The motor keeps looping until StopWaitTruck stops it.
        PlayEffect("motor",true);
    }

    public void StopWaitTruck()
    {
        StopEffect("motor");
    }
}
