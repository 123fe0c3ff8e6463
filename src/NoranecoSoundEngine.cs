/*
 * Plays, queues, fades and stops sounds from a lazily created singleton component that owns a
 * fixed pool of AudioSources. Play only checks a request against the settings and the sound
 * parameters, then queues it. Each Update reclaims finished channels, gives queued requests pooled
 * sources by category, fetches audio through per-use-case recency caches, starts the sounds,
 * advances fades and updates BGM loop points. SE and voice share one list, while ME and BGM each
 * have their own; sounds stopped with a fade move to two fading lists, and all of them draw on the
 * one pool. Init must run before Play or Update act, and Reset undoes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Jalsato.Service.Noraneco.Sound;

/// <summary>
/// Audio engine to control in-game sounds.
/// To play a sound, specify its unique name:
///    NoranecoSoundEngine.GetInstance().Play("sound-name");
/// </summary>
public class NoranecoSoundEngine : MonoBehaviour
{
    /// <summary>
    /// Name given to the GameObject that GetInstance creates; Awake finds the object by this name
    /// to attach the pooled AudioSources, so the two must agree.
    /// </summary>
    private const string GAME_OBJECT_NAME = "SoundEngine";		// Name of the GameObject which is anchor of SoundEngine

    /// <summary>
    /// Resources path that SetupMixer loads with Resources.Load when the mixer is in use.
    /// </summary>
    public const string PATH_AUDIO_MIXER = "Sounds/ObsafenAudioMixer";

    /// <summary>Sound names grouped by cue sheet</summary>
    public static class CueSheet
    {
        /// <summary>
        /// Asset-name aliases that callers can pass straight to Play.
        /// </summary>
        public static class SE
        {
            /// <summary>
            /// Each alias takes the asset name defined in SoundUtility, so the two stay in step.
            /// </summary>
            public const string se_common_test_get_item_n = SoundUtility.SE_GET_ITEM;
            public const string se_common_test_get_item_r = SoundUtility.SE_GET_RARE_ITEM;
        }
    }

    /// <summary>
    /// Initialized or not
    /// </summary>
    private bool isinitialized = false;
    /// <summary>
    /// Seconds since the current BGM mixer fade began. A negative value means no fade is running;
    /// UpdateMixer checks it every frame and sets it back to -1 when the fade completes.
    /// </summary>
    private float mixerBGMFadeElapedTime = -1;
    /// <summary>
    /// Start volume, target volume and length of the BGM mixer fade. ChangeMixerVolumeAtFade sets
    /// them and UpdateMixer reads them.
    /// </summary>
    private float mixerBGMFadeStartVolume;
    private float mixerBGMFadeTargetVolume;
    private float mixerBGMFadeDuration;
    /// <summary>
    /// Per-category volume percents used only when the mixer is off. SetConfigMixerVolume stores
    /// into them and then re-applies volumes on the affected sounds.
    /// </summary>
    public float dummyMixerVolPercentConfigBGM = 0.5f;
    public float dummyMixerVolPercentConfigSE = 0.5f;
    public float dummyMixerVolPercentConfigVoice = 0.5f;

    /// <summary>
    /// Maximum sound channels.
    /// </summary>
    private const int MAX_CHANNEL = 8;

    /// <summary>
    /// The max bgm channel.
    /// </summary>
    private const int MAX_BGM_CHANNEL = 1;

    /// <summary>
    /// The size of cache. Acceptable for 20 or less sounds.
    /// </summary>
    private const int CACHE_SIZE_COMMON = 20;

    /// <summary>
    /// The cache size for battle.
    /// </summary>
    private const int CACHE_SIZE_BATTLE = 30;

    /// <summary>
    /// The cache size for home.
    /// </summary>
    private const int CACHE_SIZE_HOME = 30;

    /// <summary>
    /// Default duration to fade out BGM
    /// </summary>
    private const float DEFAULT_FADEOUT_DURATION_BGM = 0.5f;

    /// <summary>
    /// Default duration to fade out other
    /// </summary>
    private const float DEFAULT_FADEOUT_DURATION_OTHER = 0.5f;

    /// <summary>NoranecoSoundEngine Singleton instance</summary>
    private static NoranecoSoundEngine sSoundEngine = null;

    /// <summary>Name of the volume modifier</summary>
    public const string VOLUME_MASTER = "VolumeMaster";
    /// <summary>
    /// Exposed mixer parameter names. The Config ones carry user settings through
    /// SetConfigMixerVolume; the others are moved by SetMixerVolume, ChangeMixerVolume,
    /// RestoreMixerVolume and the BGM mixer fade.
    /// </summary>
    public const string VOLUME_CONFIG_BGM = "VolumeConfigBGM";
    public const string VOLUME_CONFIG_SE = "VolumeConfigSE";
    public const string VOLUME_CONFIG_VOICE = "VolumeConfigVoice";
    public const string VOLUME_BGM = "VolumeBGM";
    public const string VOLUME_ME = "VolumeME";
    public const string VOLUME_SE = "VolumeSE";
    public const string VOLUME_VOICE = "VolumeVoice";

    /// <summary>The mixer</summary>
    private AudioMixer mixerOrigin;
    /// <summary>
    /// Groups picked out by exact name in SetupMixer, and all null when the mixer is off. Every
    /// method that reaches them checks IsUsingMixer first.
    /// </summary>
    public AudioMixerGroup mixerMaster;
    public AudioMixerGroup mixerConfigBGM;
    public AudioMixerGroup mixerConfigSE;
    public AudioMixerGroup mixerConfigVoice;
    public AudioMixerGroup mixerBGM;
    public AudioMixerGroup mixerME;
    public AudioMixerGroup mixerSE;
    public AudioMixerGroup mixerVoice;

	/// <summary>
	/// Parameter values read once in SetupMixer. They are the baseline that ChangeMixerVolume adds
	/// offsets to, and the level that RestoreMixerVolume and a zero-offset fade return to.
	/// </summary>
	private float mixerDefaultVolumeMaster;
	private float mixerDefaultVolumeBGM;
	private float mixerDefaultVolumeME;
	private float mixerDefaultVolumeSE;
	private float mixerDefaultVolumeVoice;

    /// <summary>Pool of unused AudioSources</summary>
    private Stack<AudioSource> mAudioSourcesUnused;

    /// <summary>Sound ID - Sound pairs</summary>
    private Dictionary<int, Sound> soundsLookup;

    /// <summary>List of fading BGM sound </summary>
    private List<Sound> mSoundsBGMFading;

    /// <summary>List of fading other sound </summary>
    private List<Sound> mSoundsOtherFading;

    /// <summary>List of playing SE sound </summary>
    private List<Sound> mSoundsSE;

    /// <summary>List of playing Jingle sound </summary>
    private List<Sound> mSoundsME;

    /// <summary>List of playing BGM sound </summary>
    private List<Sound> mSoundsBGM;

    /// <summary>List of sound request </summary>
    private LinkedList<Sound> mSoundsRequested;

    /// <summary>Sound engine paused </summary>
    private bool applicationIsPaused;

    /// <summary>Cache of sound parameters</summary>
    private Dictionary<string, SoundParameter> cacheSoundParameters;

    /// <summary>Cache of audio sources</summary>
    private Dictionary<string, AudioSource> cacheCommonAudio;

    /// <summary>Manage list of audio sources</summary>
    private LinkedList<AudioSource> cacheCommonManageList;

	/// <summary>Cache of audio sources</summary>
    private Dictionary<string, AudioSource> cacheHomeAudio;

    /// <summary>Manage list of audio sources</summary>
    private LinkedList<AudioSource> cacheHomeManageList;

    /// <summary>Cache of audio sources</summary>
    private Dictionary<string, AudioSource> cacheBattleAudio;

    /// <summary>Manage list of audio sources</summary>
    private LinkedList<AudioSource> cacheBattleManageList;
    
    /// <summary>Using the audio mixer or not</summary>
    public bool IsUsingMixer { get; private set; }

    /// <summary>unique id</summary>
    private int uniqueSoundId = 0;
    /// <summary>
    /// Every group found under Master, keyed by group name, including names the switch in
    /// SetupMixer doesn't pick out. TryGetMixer reads it.
    /// </summary>
    private Dictionary<string, AudioMixerGroup> mixers = new Dictionary<string, AudioMixerGroup>();

    /// <summary>
    /// Get sound Engine instance
    /// </summary>
    /// <returns></returns>
    public static NoranecoSoundEngine GetInstance()
    {
        // Creates the singleton on first use. AddComponent runs Awake at once, so the pool and
        // lists exist when this returns, but Init is still needed before Play does anything.
        if (sSoundEngine == null)
        {
            GameObject gameObj = new GameObject(GAME_OBJECT_NAME);
            sSoundEngine = gameObj.AddComponent<NoranecoSoundEngine>();
        }
        return sSoundEngine;
    }
    /// <summary>
    /// Raises the application pause event.
    /// </summary>
    /// <param name="pauseStatus">If set to <c>true</c> pause status.</param>
    public void OnApplicationPause(bool pauseStatus)
    {
        // Update checks this flag and does nothing while the application is paused, so requests
        // made in the meantime wait in the queue until resume.
        this.applicationIsPaused = pauseStatus;
        if (Jalsato.Service.Noraneco.Settings.SharedInstance().IsSoundOff())
        {
            // Sounds are off so just exit
            return;
        }
    }

    /// <summary>
    /// Init NoranecoSoundEngine.
    /// </summary>
    public void Init(bool usingMixer)
    {
        // Marks the engine ready. Play and Update both return early until this runs, and Reset
        // clears it again.
        this.isinitialized = true;
        this.IsUsingMixer = usingMixer;
        // Either loads the mixer asset and records its groups and default volumes, or drops them
        // all when usingMixer is false.
        SetupMixer();
    }

    private void SetupMixer()
    {
        if (IsUsingMixer)
        {
            if (mixerOrigin == null)
            {
                mixerOrigin = Resources.Load<AudioMixer>(PATH_AUDIO_MIXER);
            }
            if (mixerOrigin != null)
            {
                // Returns the groups that match the Master path. The switch below assigns known
                // groups only when the name matches exactly.
                AudioMixerGroup[] mixerGroups = mixerOrigin.FindMatchingGroups("Master");
                if (mixerGroups != null)
                {
                    for (int i = mixerGroups.Length - 1; i >= 0; i--)
                    {
                        switch (mixerGroups[i].name)
                        {
                            case "Master":
                                // For each group that carries a volume, the current value of its
                                // exposed parameter is saved as that category's default, before
                                // anything changes it.
                                mixerMaster = mixerGroups[i];
							{
								mixerMaster.audioMixer.GetFloat(VOLUME_MASTER, out mixerDefaultVolumeMaster);
							}
								break;
                            case "BGM":
                                mixerBGM = mixerGroups[i];
							{
								mixerBGM.audioMixer.GetFloat(VOLUME_BGM, out mixerDefaultVolumeBGM);
							}
								break;
                            case "ME":
                                mixerME = mixerGroups[i];
							{
								mixerME.audioMixer.GetFloat(VOLUME_ME, out mixerDefaultVolumeME);
							}
								break;
                            case "SE":
                                mixerSE = mixerGroups[i];
							{
								mixerSE.audioMixer.GetFloat(VOLUME_SE, out mixerDefaultVolumeSE);
							}
								break;
                            case "Voice":
                                mixerVoice = mixerGroups[i];
							{
								mixerVoice.audioMixer.GetFloat(VOLUME_VOICE, out mixerDefaultVolumeVoice);
							}
								break;
                            // Config groups only need the reference, because SetConfigMixerVolume
                            // sets their parameters directly.
                            case "ConfigBGM": mixerConfigBGM = mixerGroups[i]; break;
                            case "ConfigSE": mixerConfigSE = mixerGroups[i]; break;
                            case "ConfigVoice": mixerConfigVoice = mixerGroups[i]; break;
                        }
                        // Recorded for TryGetMixer. A later group with the same name overwrites
                        // the earlier entry.
                        mixers[mixerGroups[i].name] = mixerGroups[i];
                    }
                }
            }
        }
        else
        {
            // Without the mixer, the loaded asset is destroyed and every group reference is
            // cleared.
            if (mixerOrigin != null)
            {
                UnityEngine.Object.Destroy(mixerOrigin);
                mixerOrigin = null;
            }
            this.mixerMaster = null;
            this.mixerBGM = null;
            this.mixerME = null;
            this.mixerSE = null;
            this.mixerVoice = null;
            this.mixerConfigBGM = null;
            this.mixerConfigSE = null;
            this.mixerConfigVoice = null;
        }
    }

    /// <summary>
    /// Awake invoked by Unity
    /// </summary>
    public void Awake()
    {
        // All lists and dictionaries are created here rather than in Init, so any method that
        // touches them works once the component exists.
        soundsLookup = new Dictionary<int, Sound>();
        uniqueSoundId = 0;

        mSoundsSE = new List<Sound>();
        mSoundsME = new List<Sound>();
        mSoundsBGM = new List<Sound>(1);
        mSoundsBGMFading = new List<Sound>();
        mSoundsOtherFading = new List<Sound>();

        mSoundsRequested = new LinkedList<Sound>();

        // Fills the pool with MAX_CHANNEL sources. PurgeRequestedSounds pops one for each sound it
        // admits, and StopSound or RemoveAllNotPlayingSounds push it back.
        this.mAudioSourcesUnused = new Stack<AudioSource>(MAX_CHANNEL);
        // Found by name, so the engine's GameObject must carry GAME_OBJECT_NAME, which GetInstance
        // ensures.
        GameObject go = GameObject.Find(GAME_OBJECT_NAME);
        for (int i = 0; i < MAX_CHANNEL; i++)
        {
            AudioSource audio = go.AddComponent<AudioSource>();
            this.mAudioSourcesUnused.Push(audio);
        }
        // Sound parameters are cached for the engine's lifetime; neither ClearCache nor
        // ClearCacheAll empties this map.
        cacheSoundParameters = new Dictionary<string, SoundParameter>();

        // Each use case has a name-to-source map and a list ordered from most to least recently
        // used. TryGetAudioSourceAndParam keeps the two in step so it can evict from the end of
        // the list.
        cacheCommonAudio = new Dictionary<string, AudioSource>(CACHE_SIZE_COMMON);
        cacheCommonManageList = new LinkedList<AudioSource>();
        cacheBattleAudio = new Dictionary<string, AudioSource>(CACHE_SIZE_BATTLE);
        cacheBattleManageList = new LinkedList<AudioSource>();
        cacheHomeAudio = new Dictionary<string, AudioSource>(CACHE_SIZE_HOME);
        cacheHomeManageList = new LinkedList<AudioSource>();
    }

    private int GetAllPlayChannelCount()
    {
        // Counts every sound that holds a pooled source, fading ones included, because a fading
        // sound keeps its source until StopSound returns it. At MAX_CHANNEL (eight) the admission
        // code treats all channels as busy.
        return mSoundsSE.Count + mSoundsME.Count + mSoundsBGM.Count + mSoundsBGMFading.Count + mSoundsOtherFading.Count;
    }

    /// <summary>
    /// Lazily yields the playing sounds and then the fading ones. Callers must not add to or remove
    /// from these lists while enumerating, or the List enumerator throws.
    /// </summary>
    private IEnumerable<Sound> AllSounds()
    {
        foreach (var se in mSoundsSE)
        {
            yield return se;
        }

        foreach (var me in mSoundsME)
        {
            yield return me;
        }

        foreach (var bgm in mSoundsBGM)
        {
            yield return bgm;
        }

        foreach (var fade in mSoundsBGMFading)
        {
            yield return fade;
        }

        foreach (var fade in mSoundsOtherFading)
        {
            yield return fade;
        }
    }

    /// <summary>
    /// Clears the cache.
    /// </summary>
    public void ClearCacheAll()
    {
        // Only forgets the cached references in all three use-case caches. Playing sounds keep the
        // sources they hold, and the parameter cache is left alone.
        cacheBattleManageList.Clear();
        cacheBattleAudio.Clear();
        cacheHomeManageList.Clear();
        cacheHomeAudio.Clear();
        cacheCommonManageList.Clear();
        cacheCommonAudio.Clear();
    }

    /// <summary>
    /// Clears the cache.
    /// </summary>
    /// <param name="useCase">UseCase.</param>
    public void ClearCache(SoundParameter.UseCase useCase)
    {
        // Empties one use-case cache, clearing the map and its recency list together so they stay
        // in step. UseCase values other than these three change nothing.
        switch (useCase)
        {
            case SoundParameter.UseCase.Battle:
                cacheBattleManageList.Clear();
                cacheBattleAudio.Clear();
                break;

            case SoundParameter.UseCase.Home:
                cacheHomeManageList.Clear();
                cacheHomeAudio.Clear();
                break;

            case SoundParameter.UseCase.Common:
                cacheCommonManageList.Clear();
                cacheCommonAudio.Clear();
                break;
        }
    }

    /// <summary>
    /// Stops the sound now, or moves it to a fading list.
    /// </summary>
    private void StopSound(Sound s, List<Sound> list, bool fadeout = false, float fadeoutDuration = DEFAULT_FADEOUT_DURATION_OTHER)
    {
        // A fade only records timing and moves the sound to the matching fading list. The sound
        // keeps its pooled source and lookup entry, and FadeoutSounds completes the stop once the
        // duration has passed.
        if (fadeout)
        {
            s.FadeoutStartTime = Time.time;
            s.FadeoutDuration = fadeoutDuration;

            if (s.IsBGM())
            {
                mSoundsBGMFading.Add(s);
            }
            else
            {
                mSoundsOtherFading.Add(s);
            }
        }
        else
        {
            // An immediate stop frees the channel. The clip is cleared, the source goes back to
            // the pool, and the id drops out of soundsLookup, so IsPlayingSoundId no longer
            // reports it.
            s.Stop();
            s.ClearAudioClip();
            mAudioSourcesUnused.Push(s.Source);
            if (soundsLookup.ContainsKey(s.id))
            {
                soundsLookup.Remove(s.id);
            }
        }
        // Removal from the caller's list comes last, which lets callers walk their list backwards
        // while this removes entries. Passing null skips this step.
        if (list != null)
        {
            list.Remove(s);
        }
    }

    /// <summary>
    /// Update invoked by Unity
    /// </summary>
    public void Update()
    {
        // Nothing runs before Init or while paused, so requests made by Play simply stay queued.
        if (!this.isinitialized || applicationIsPaused)
        {
            return;
        }

        // With sound switched off in settings, queued requests, sound fades and mixer fades are
        // frozen, not cleared.
        if (Jalsato.Service.Noraneco.Settings.SharedInstance().IsSoundOff())
        {
            // Sounds are off so just exit
            return;
        }

        // The order matters. Finished channels are reclaimed and queued requests get sources
        // first; UpdateSounds then fetches audio for them and starts them in the same frame; mixer
        // fades and BGM loop points advance last.
        PurgeRequestedSounds();
        UpdateSounds();
        UpdateMixer();
        UpdateBGMLoop();
    }

    /// <summary>
    /// Update loop points of BGM
    /// </summary>
    private void UpdateBGMLoop()
    {
        // Fading BGM is included, so a track still gets loop-point updates while it fades out.
        if (mSoundsBGM != null)
        {
            foreach (Sound s in mSoundsBGM)
            {
                s.UpdateLoopPoint();
            }
        }
        if (mSoundsBGMFading != null)
        {
            foreach (Sound s in mSoundsBGMFading)
            {
                s.UpdateLoopPoint();
            }
        }
    }

    /// <summary>
    /// Update for AudioMixer. It fades the bgm volume.
    /// </summary>
    private void UpdateMixer()
    {
        if (!IsUsingMixer)
        {
            return;
        }
        // Advances the BGM mixer fade by frame time and interpolates linearly. For example, a fade
        // from -10 to -20 over 2 seconds reaches -15 after 1 second; at ratio 1 the elapsed time
        // goes back to -1, which ends the fade. A zero duration makes the ratio infinite, and
        // Clamp01 turns that into 1, so the target is applied at once.
        if (mixerBGMFadeElapedTime >= 0)
        {
            mixerBGMFadeElapedTime += Time.deltaTime;
            float ratio = Mathf.Clamp01(mixerBGMFadeElapedTime / mixerBGMFadeDuration);
            SetMixerVolume(SoundParameter.Category.BGM, Mathf.Lerp(mixerBGMFadeStartVolume, mixerBGMFadeTargetVolume, ratio));
            if (ratio >= 1.0f)
            {
                mixerBGMFadeElapedTime = -1;
            }
        }
    }

    /// <summary>
    /// Gets the asset names of playing sounds.
    /// </summary>
    public List<string> GetPlayingSounds()
    {
        // Collects the asset names of every sound holding a channel, fading ones included, in the
        // order BGM, fading BGM, fading others, SE and voice, then ME. Each list is walked from
        // its end. Names can repeat, and queued requests are left out.
        var ret = new List<string>();
        if (mSoundsBGM != null)
        {
            for (int i = mSoundsBGM.Count - 1; i >= 0; i--)
            {
                ret.Add(mSoundsBGM[i].assetName);
            }
        }

        if (mSoundsBGMFading != null)
        {
            for (int i = mSoundsBGMFading.Count - 1; i >= 0; i--)
            {
                ret.Add(mSoundsBGMFading[i].assetName);
            }
        }
        if (mSoundsOtherFading != null)
        {
            for (int i = mSoundsOtherFading.Count - 1; i >= 0; i--)
            {
                ret.Add(mSoundsOtherFading[i].assetName);
            }
        }

        if (mSoundsSE != null)
        {
            for (int i = mSoundsSE.Count - 1; i >= 0; i--)
            {
                ret.Add(mSoundsSE[i].assetName);
            }
        }
        if (mSoundsME != null)
        {
            for (int i = mSoundsME.Count - 1; i >= 0; i--)
            {
                ret.Add(mSoundsME[i].assetName);
            }
        }
        return ret;
    }

    /// <summary>
    /// Getter for current BGM
    /// </summary>
    public string currentBGM
    {
        // Name of the first playing BGM, or null when none holds a channel. A BGM that is only
        // queued or is fading is not reported here.
        get { return mSoundsBGM.Count == 0 ? null : mSoundsBGM[0].assetName; }
    }
    public string currentFadeBGM
    {
        // Name of the first fading BGM, or null when none is fading. A BGM stopped with a fade
        // appears here until FadeoutSounds releases it.
        get { return mSoundsBGMFading.Count == 0 ? null : mSoundsBGMFading[0].assetName; }
    }

    /// <summary>
    /// Stop all now sound and Clear all of sound caches.
    /// </summary>
    public void Reset()
    {
        // Stops every list at once without fades, clears the source caches, and sets the BGM, ME,
        // SE and Voice volumes back to their setup defaults; Master is left as is. Afterwards Init
        // must run again before Play and Update do anything.
        this.StopAll(SoundParameter.Category.Voice);
        this.StopAll(SoundParameter.Category.SE);
        this.StopAll(SoundParameter.Category.ME);
        this.StopAll(SoundParameter.Category.BGM);
        this.StopAllOtherFading();
        this.ClearCacheAll();

        RestoreMixerVolume(SoundParameter.Category.BGM);
        RestoreMixerVolume(SoundParameter.Category.ME);
        RestoreMixerVolume(SoundParameter.Category.SE);
        RestoreMixerVolume(SoundParameter.Category.Voice);

        this.isinitialized = false;
    }

    public bool TryGetMixer(string mixerName, out AudioMixerGroup target)
    {
        // Looks up a group recorded in SetupMixer by its exact name. Returns false when no group
        // of that name was found.
        target = null;
        if (mixers == null)
        {
            return false;
        }
        return mixers.TryGetValue(mixerName, out target);
    }

    private void PurgeRequestedSounds()
    {
        // Reclaiming finished sounds first frees channels for this frame's requests.
        RemoveAllNotPlayingSounds();
        int index = -1;
        int count = 0;

        // OrderBy buffers the whole queue when the loop starts, so removing handled requests from
        // mSoundsRequested inside the loop is allowed. Requests are taken in the order
        // Sound.Comparer defines.
        IOrderedEnumerable<Sound> sortedSounds = mSoundsRequested.OrderBy((Sound s) => { return s; }, new Sound.Comparer());

        foreach (Sound s in sortedSounds)
        {
            // A request that isn't ready stays queued for a later frame. Every other request is
            // removed at the end of the loop, whether or not it got a channel.
            if (!s.ShouldPlayNow())
            {
                continue;  // ignore
            }

            index = -1;
            count = 0;
            if (s.IsBGM())
            {
                // A BGM is admitted only when no earlier-requested copy of the same asset is
                // playing or fading and a pooled source is free. Otherwise the request is dropped.
                index = IndexOfSoundInList(mSoundsBGM, s, out count);
                if (index < 0)
                {
                    index = IndexOfSoundInList(mSoundsBGMFading, s, out count);
                    if (index < 0 && mAudioSourcesUnused.Count > 0)
                    {
                        // Current BGM was not found, so just add the new one.
                        s.Source = mAudioSourcesUnused.Pop();
                        mSoundsBGM.Add(s);
                        soundsLookup[s.id] = s;
                    }
                }
            }
            else if (s.IsME())
            {
                // ME admission is decided by CanAddedSoundList from copies of the same asset
                // already in the ME list. A returned index names the oldest copy, which is stopped
                // at once so its channel is reused even when every channel was busy.
                bool shouldRetry = false;
                bool allChannelIsFull = GetAllPlayChannelCount() >= MAX_CHANNEL;
                if (CanAddedSoundList(mSoundsME, s, out index, out shouldRetry))
                {
                    if (index >= 0)
                    {
                        StopSound(mSoundsME[index], mSoundsME, false, DEFAULT_FADEOUT_DURATION_OTHER);
                        allChannelIsFull = false;
                    }
                    if (!allChannelIsFull)
                    {
                        s.Source = mAudioSourcesUnused.Pop();
                        mSoundsME.Add(s);
                        soundsLookup[s.id] = s;
                    }
                }
                // When every channel is busy and retry is allowed, one sound is stopped to make
                // room. The first choice is a fading sound with a priority above zero, then the SE
                // sound, then the ME sound whose priority number most exceeds the new one's, each
                // found by IndexOfSoundWithLowestPriority.
                if (shouldRetry && allChannelIsFull)
                {
                    bool isReplaced = false;
                    if (mSoundsOtherFading.Count > 0)
                    {
                        index = IndexOfSoundWithLowestPriority(mSoundsOtherFading, 0);
                        if (index >= 0)
                        {
                            StopSound(mSoundsOtherFading[index], mSoundsOtherFading, false, DEFAULT_FADEOUT_DURATION_OTHER);
                            s.Source = mAudioSourcesUnused.Pop();
                            mSoundsSE.Add(s);
                            soundsLookup[s.id] = s;
                            isReplaced = true;
                        }
                    }

                    if (!isReplaced && mSoundsSE.Count > 0)
                    {
                        index = IndexOfSoundWithLowestPriority(mSoundsSE, s.priority);
                        if (index >= 0)
                        {
                            StopSound(mSoundsSE[index], mSoundsSE, false, DEFAULT_FADEOUT_DURATION_OTHER);
                            s.Source = mAudioSourcesUnused.Pop();
                            mSoundsSE.Add(s);
                            soundsLookup[s.id] = s;
                            isReplaced = true;
                        }
                    }

                    if (!isReplaced && mSoundsME.Count > 0)
                    {
                        index = IndexOfSoundWithLowestPriority(mSoundsME, s.priority);
                        if (index >= 0)
                        {
                            StopSound(mSoundsME[index], mSoundsME, false, DEFAULT_FADEOUT_DURATION_OTHER);
                            s.Source = mAudioSourcesUnused.Pop();
                            mSoundsME.Add(s);
                            soundsLookup[s.id] = s;
                        }
                    }
                }
            }
            else if (s.IsSEOrVoice())
            {
                // SE and voice requests share mSoundsSE and follow the same admission rules as ME.
                // An oldest duplicate named by CanAddedSoundList is replaced; otherwise a free
                // channel is used if one is left.
                bool shouldRetry = false;
                bool allChannelIsFull = GetAllPlayChannelCount() >= MAX_CHANNEL;
                if (CanAddedSoundList(mSoundsSE, s, out index, out shouldRetry))
                {
                    if (index >= 0)
                    {
                        StopSound(mSoundsSE[index], mSoundsSE, false, DEFAULT_FADEOUT_DURATION_OTHER);
                        allChannelIsFull = false;
                    }
                    if (!allChannelIsFull)
                    {
                        s.Source = mAudioSourcesUnused.Pop();
                        mSoundsSE.Add(s);
                        soundsLookup[s.id] = s;
                    }
                }
                // With every channel busy, a fading sound with a priority above zero is dropped
                // first. Failing that, the playing SE or voice whose priority number most exceeds
                // the new one's makes way. If neither exists, the request is discarded.
                if (shouldRetry && allChannelIsFull)
                {
                    bool isReplaced = false;
                    if (mSoundsOtherFading.Count > 0)
                    {
                        index = IndexOfSoundWithLowestPriority(mSoundsOtherFading, 0);
                        if (index >= 0)
                        {
                            StopSound(mSoundsOtherFading[index], mSoundsOtherFading, false, DEFAULT_FADEOUT_DURATION_OTHER);
                            s.Source = mAudioSourcesUnused.Pop();
                            mSoundsSE.Add(s);
                            soundsLookup[s.id] = s;
                            isReplaced = true;
                        }
                    }


                    if (!isReplaced && mSoundsSE.Count > 0)
                    {
                        index = IndexOfSoundWithLowestPriority(mSoundsSE, s.priority);
                        if (index >= 0)
                        {
                            StopSound(mSoundsSE[index], mSoundsSE, false, DEFAULT_FADEOUT_DURATION_OTHER);
                            s.Source = mAudioSourcesUnused.Pop();
                            mSoundsSE.Add(s);
                            soundsLookup[s.id] = s;
                        }
                    }
                }
            }
            else
            {
                // A sound of any other category can't be placed. It is logged and still removed
                // from the queue below.
                Debug.LogError("Couldn't play sound. Invalid Category. " + s.assetName);
            }

            // Requests are removed here whatever the outcome, so a request refused for lack of a
            // channel is not retried on a later frame.
            this.mSoundsRequested.Remove(s);
        }
    }

    private void UpdateSounds()
    {
        // Fades advance first, so sounds whose fade has just ended release their channels before
        // the loop runs.
        FadeoutSounds();

        foreach (var sound in AllSounds())
        {
            // Each sound whose source needs setting up gets its audio and parameters and starts
            // playing. If fetching fails, the flag stays set and the next frame tries again.
            if (sound.sourceNeedsUpdate)
            {
                AudioSource audio;
                SoundParameter param;
                if (TryGetAudioSourceAndParam(sound, out audio, out param))
                {
                    sound.Stop();
                    sound.Setting(audio, param, this.IsUsingMixer);
                    sound.Play();
                    sound.sourceNeedsUpdate = false;
                }
            }
        }
    }

    public List<Sound> GetPlayingSEAndVoiceList()
    {
        // Returns the engine's own list, not a copy, so a caller that changes it changes which SE
        // and voice sounds the engine manages.
        return this.mSoundsSE;
    }

    public bool IsPlayingSoundId(int id)
    {
        // True while the id holds a channel (fading included) or still waits in the request queue.
        // False once the sound has been stopped, has finished, or was dropped at admission.
        if (soundsLookup != null && soundsLookup.ContainsKey(id))
        {
            return true;
        }
        foreach (Sound sound in mSoundsRequested)
        {
            if (sound.id == id)
            {
                return true;
            }
        }
        return false;
    }

    public int Play(string name, bool fadeout = false, float fadeoutDuration = DEFAULT_FADEOUT_DURATION_BGM)
    {
        // Returns the new sound id, or -1 when the engine isn't initialized, sound is off, the
        // name is empty, settings block the sound, its parameters can't be found, or the BGM is
        // already current. The sound only starts on the next Update, so the id is first seen as
        // queued.
        if (!isinitialized)
        {
            return -1;
        }

        // The name is converted before any check, so the converted name is the one that is
        // validated, looked up and stored.
        name = SoundUtility.ConvertYugoAndAkiraVoiceAssetName(name);

        if (Jalsato.Service.Noraneco.Settings.SharedInstance().IsSoundOff() || name == null || name == string.Empty)
        {
            return -1;
        }

        // Settings are checked here against the asset name through SoundUtility, and again below
        // against the parameter's category; a sound is blocked if either check says so.
        if (!Jalsato.Service.Noraneco.Settings.SharedInstance().AllowedSE() && SoundUtility.IsSEAssetName(name))
        {
            return -1;
        }

        if (!Jalsato.Service.Noraneco.Settings.SharedInstance().AllowedVoice() && SoundUtility.IsVoiceAssetName(name))
        {
            return -1;
        }
        if (!Jalsato.Service.Noraneco.Settings.SharedInstance().AllowedBGM() && (SoundUtility.IsMEAssetName(name) || SoundUtility.IsBGMAssetName(name)))
        {
            return -1;
        }

        SoundParameter param;

        // Parameters are cached on the first lookup. A missing parameter file rejects the request
        // before anything is queued.
        if (!TryGetSoundParameter(name, out param))
        {
            Debug.LogError("Cannot find sound parameter file. Sound name is " + name);
            return -1;
        }

        // Check the settings per category, and stop the playing BGM for a new one.
        switch (param.category)
        {
            case SoundParameter.Category.SE:
                if (!Jalsato.Service.Noraneco.Settings.SharedInstance().AllowedSE())
                {
                    return -1;
                }
                break;
            case SoundParameter.Category.Voice:
            case SoundParameter.Category.CharacterHomeVoice:
            case SoundParameter.Category.CharacterBattleVoice:
                if (!Jalsato.Service.Noraneco.Settings.SharedInstance().AllowedVoice())
                {
                    return -1;
                }
                break;
            case SoundParameter.Category.ME:
                if (!Jalsato.Service.Noraneco.Settings.SharedInstance().AllowedBGM())
                {
                    return -1;
                }
                break;
            case SoundParameter.Category.BGM:
                if (!Jalsato.Service.Noraneco.Settings.SharedInstance().AllowedBGM())
                {
                    return -1;
                }
                //As it is new BGM if equal to the same as playing BGM, Requests is cancel
                int i = 0;
                // Requesting the BGM that already sits in the first slot does nothing. Any other
                // current BGM is stopped, with a fade if fadeout is set, before the new one is
                // queued.
                if (mSoundsBGM.Count > i && mSoundsBGM[i] != null)
                {
                    if (name == mSoundsBGM[i].assetName)
                    {
                        return -1;
                    }
                    //Fadeout process flow has been separated as the common processing by Stop
                    StopBGM(mSoundsBGM[i].assetName, fadeout, fadeoutDuration);

                }
                // Earlier queued BGM requests are dropped, so only the latest BGM request reaches
                // the next Update.
                List<Sound> bgmsInRequestList = new List<Sound>();
                foreach (Sound sound in mSoundsRequested)
                {
                    if (sound.IsBGM())
                    {
                        bgmsInRequestList.Add(sound);
                    }
                }
                if (bgmsInRequestList != null)
                {
                    for (int j = bgmsInRequestList.Count - 1; j >= 0; j--)
                    {
                        mSoundsRequested.Remove(bgmsInRequestList[j]);
                    }
                }
                break;
        }

        // Ids start at 1 and grow with every accepted request, so -1 never matches a real id. Only
        // Awake resets the counter.
        uniqueSoundId++;
        Sound s = new Sound(uniqueSoundId, name, param);
        LinkedListNode<Sound> node = new LinkedListNode<Sound>(s);

        // PurgeRequestedSounds picks the request up from this queue on the next Update.
        mSoundsRequested.AddLast(node);

        return uniqueSoundId;
    }

    public void Stop(int id, bool fadeout = false, float fadeoutDuration = -1)
    {
        Sound s;
        // A sound holding a channel is stopped through the name-based overload, which acts on the
        // last-listed sound with that asset name. With fadeout and a negative duration, the
        // default duration is chosen from the sound's own category.
        if (soundsLookup.TryGetValue(id, out s))
        {
            if (fadeout && fadeoutDuration < 0)
            {
                if (s.IsBGM())
                {
                    fadeoutDuration = DEFAULT_FADEOUT_DURATION_BGM;
                }
                else
                {
                    fadeoutDuration = DEFAULT_FADEOUT_DURATION_OTHER;
                }
            }
            Stop(s.assetName, fadeout, fadeoutDuration);
            return;
        }
        // Otherwise a still-queued request with this id is removed, so it never starts. An unknown
        // id does nothing.
        s = null;
        foreach (Sound sound in mSoundsRequested)
        {
            if (sound.id == id)
            {
                s = sound;
            }
        }
        if (s != null)
        {
            mSoundsRequested.Remove(s);
        }
    }

    /// <summary>
    /// Cancel all request
    /// </summary>
    public void CancelAllRequest()
    {
        // Only pending requests are dropped; sounds already holding a channel keep playing.
        mSoundsRequested.Clear();
    }

    /// <summary>
    /// Stop sound asset.
    /// </summary>
    /// <param name="assetName">Asset name.</param>
    public void Stop(string assetName, bool fadeout = false, float fadeoutDuration = -1)
    {
        // A null or empty name is ignored.
        if (assetName == null || assetName == string.Empty)
        {
            return;
        }

        // With no explicit duration, the default is chosen by whether SoundUtility classes the
        // name as BGM; both defaults are 0.5 seconds.
        if (fadeout && fadeoutDuration < 0)
        {
            if (SoundUtility.IsBGMAssetName(assetName))
            {
                fadeoutDuration = DEFAULT_FADEOUT_DURATION_BGM;
            }
            else
            {
                fadeoutDuration = DEFAULT_FADEOUT_DURATION_OTHER;
            }
        }

        // Lists are searched in the order SE, ME, BGM, fading BGM, fading others, and only the
        // first match is stopped. A sound that is already fading is cut off at once, whatever
        // fadeout says.
        if (StopSE(assetName, fadeout, fadeoutDuration))
        {
            return;
        }
        if (StopME(assetName, fadeout, fadeoutDuration))
        {
            return;
        }
        if (StopBGM(assetName, fadeout, fadeoutDuration))
        {
            return;
        }
        if (StopBGMFading(assetName))
        {
            return;
        }
        StopOtherFading(assetName);
    }

    private bool StopSE(string assetName, bool fadeout, float fadeoutDuration)
    {
        bool ret = false;
        // Searches from the end, so the most recently added copy of the asset is the one stopped.
        // The loop breaks right after, so only that one copy is affected.
        for (int i = mSoundsSE.Count - 1; i >= 0; i--)
        {
            if (mSoundsSE[i].assetName == assetName)
            {
                StopSound(mSoundsSE[i], mSoundsSE, fadeout, fadeoutDuration);
                ret = true;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Same search as StopSE, over the ME list.
    /// </summary>
    private bool StopME(string assetName, bool fadeout, float fadeoutDuration)
    {
        bool ret = false;
        for (int i = mSoundsME.Count - 1; i >= 0; i--)
        {
            if (mSoundsME[i].assetName == assetName)
            {
                StopSound(mSoundsME[i], mSoundsME, fadeout, fadeoutDuration);
                ret = true;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Same search over the BGM list. Play also uses it to stop the current BGM before it queues a
    /// new one.
    /// </summary>
    private bool StopBGM(string assetName, bool fadeout, float fadeoutDuration)
    {
        bool ret = false;
        for (int i = mSoundsBGM.Count - 1; i >= 0; i--)
        {
            if (mSoundsBGM[i].assetName == assetName)
            {
                StopSound(mSoundsBGM[i], mSoundsBGM, fadeout, fadeoutDuration);
                ret = true;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Releases a fading BGM at once, passing fadeout false so the sound isn't moved to a fading
    /// list again.
    /// </summary>
    private bool StopBGMFading(string assetName)
    {
        bool ret = false;
        for (int i = mSoundsBGMFading.Count - 1; i >= 0; i--)
        {
            if (mSoundsBGMFading[i].assetName == assetName)
            {
                StopSound(mSoundsBGMFading[i], mSoundsBGMFading, false, DEFAULT_FADEOUT_DURATION_OTHER);
                ret = true;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Releases a fading non-BGM sound at once, in the same way.
    /// </summary>
    private bool StopOtherFading(string assetName)
    {
        bool ret = false;
        for (int i = mSoundsOtherFading.Count - 1; i >= 0; i--)
        {
            if (mSoundsOtherFading[i].assetName == assetName)
            {
                StopSound(mSoundsOtherFading[i], mSoundsOtherFading, false, DEFAULT_FADEOUT_DURATION_OTHER);
                ret = true;
                break;
            }
        }
        return ret;
    }

    public void StopAll(SoundParameter.Category category, bool fadeout = false)
    {
        // For BGM, fading tracks are released before the current BGM is stopped, so with fadeout
        // the just-stopped track is the only one still fading. Voice and the character voices
        // share the SE list, so any of them stops every SE and voice. Categories with no case here
        // do nothing.
        switch (category)
        {
            case SoundParameter.Category.BGM:
                StopAllBGMFading();
                StopAllBGM(fadeout, DEFAULT_FADEOUT_DURATION_BGM);
                break;
            case SoundParameter.Category.ME:
                StopAllME(fadeout, DEFAULT_FADEOUT_DURATION_OTHER);
                break;
            case SoundParameter.Category.Voice:
            case SoundParameter.Category.SE:
            case SoundParameter.Category.CharacterHomeVoice:
            case SoundParameter.Category.CharacterBattleVoice:
                StopAllSE(fadeout, DEFAULT_FADEOUT_DURATION_OTHER);
                break;
            // ALL runs every list's stop, including both fading lists.
            case SoundParameter.Category.ALL:
                StopAllBGM(fadeout, DEFAULT_FADEOUT_DURATION_BGM);
                StopAllME(fadeout, DEFAULT_FADEOUT_DURATION_OTHER);
                StopAllSE(fadeout, DEFAULT_FADEOUT_DURATION_OTHER);
                StopAllBGMFading();
                StopAllOtherFading();
                break;

            default:
                break;
        }
    }

    private void StopAllSE(bool fadeout = false, float fadeoutDuration = DEFAULT_FADEOUT_DURATION_OTHER)
    {
        // Walks backwards because StopSound removes each sound from the list being walked.
        for (int i = mSoundsSE.Count - 1; i >= 0; i--)
        {
            StopSound(mSoundsSE[i], mSoundsSE, fadeout, fadeoutDuration);
        }
    }

    private void StopAllME(bool fadeout = false, float fadeoutDuration = DEFAULT_FADEOUT_DURATION_OTHER)
    {
        for (int i = mSoundsME.Count - 1; i >= 0; i--)
        {
            StopSound(mSoundsME[i], mSoundsME, fadeout, fadeoutDuration);
        }
    }

    private void StopAllBGM(bool fadeout = false, float fadeoutDuration = DEFAULT_FADEOUT_DURATION_BGM)
    {
        for (int i = mSoundsBGM.Count - 1; i >= 0; i--)
        {
            StopSound(mSoundsBGM[i], mSoundsBGM, fadeout, fadeoutDuration);
        }
    }

    private void StopAllBGMFading()
    {
        for (int i = mSoundsBGMFading.Count - 1; i >= 0; i--)
        {
            StopSound(mSoundsBGMFading[i], mSoundsBGMFading, false, DEFAULT_FADEOUT_DURATION_OTHER);
        }
    }

    private void StopAllOtherFading()
    {
        for (int i = mSoundsOtherFading.Count - 1; i >= 0; i--)
        {
            StopSound(mSoundsOtherFading[i], mSoundsOtherFading, false, DEFAULT_FADEOUT_DURATION_OTHER);
        }
    }


    public void SetConfigMixerVolume(SoundParameter.Category category, float volume, float percent)
    {
        // With the mixer, volume is written to the category's config parameter. Without it,
        // percent is stored in the matching field and each affected playing or fading sound gets
        // ChangeVolume with its own base volume. BGM and ME share the BGM config.
        switch (category)
        {
            case SoundParameter.Category.BGM:
            case SoundParameter.Category.ME:
                if (IsUsingMixer)
                {
                    mixerConfigBGM.audioMixer.SetFloat(VOLUME_CONFIG_BGM, volume);
                }
                else
                {
                    dummyMixerVolPercentConfigBGM = percent;
                    if (mSoundsBGM != null)
                    {
                        for (int i = mSoundsBGM.Count - 1; i >= 0; i--)
                        {
                            mSoundsBGM[i].ChangeVolume(mSoundsBGM[i].volume);
                        }
                    }
                    if (mSoundsBGMFading != null)
                    {
                        for (int i = mSoundsBGMFading.Count - 1; i >= 0; i--)
                        {
                            mSoundsBGMFading[i].ChangeVolume(mSoundsBGMFading[i].volume);
                        }
                    }
                }
                break;
            case SoundParameter.Category.SE:
                if (IsUsingMixer)
                {
                    mixerConfigSE.audioMixer.SetFloat(VOLUME_CONFIG_SE, volume);
                }
                else
                {
                    dummyMixerVolPercentConfigSE = percent;
                    if (mSoundsSE != null)
                    {
                        for (int i = mSoundsSE.Count - 1; i >= 0; i--)
                        {
                            if (mSoundsSE[i].IsSE() || mSoundsSE[i].IsME())
                            {
                                mSoundsSE[i].ChangeVolume(mSoundsSE[i].volume);
                            }
                        }
                    }
                    if (mSoundsOtherFading != null)
                    {
                        for (int i = mSoundsOtherFading.Count - 1; i >= 0; i--)
                        {
                            if (mSoundsOtherFading[i].IsSE() || mSoundsOtherFading[i].IsME())
                            {
                                mSoundsOtherFading[i].ChangeVolume(mSoundsOtherFading[i].volume);
                            }
                        }
                    }
                }
                break;
            case SoundParameter.Category.Voice:
            case SoundParameter.Category.CharacterHomeVoice:
            case SoundParameter.Category.CharacterBattleVoice:
                if (IsUsingMixer)
                {
                    mixerConfigVoice.audioMixer.SetFloat(VOLUME_CONFIG_VOICE, volume);
                }
                else
                {
                    dummyMixerVolPercentConfigVoice = percent;
                    // Voices live in the SE and other-fading lists, so those lists are filtered
                    // with IsVoice rather than walked whole.
                    if (mSoundsSE != null)
                    {
                        for (int i = mSoundsSE.Count - 1; i >= 0; i--)
                        {
                            if (mSoundsSE[i].IsVoice())
                            {
                                mSoundsSE[i].ChangeVolume(mSoundsSE[i].volume);
                            }
                        }
                    }
                    if (mSoundsOtherFading != null)
                    {
                        for (int i = mSoundsOtherFading.Count - 1; i >= 0; i--)
                        {
                            if (mSoundsOtherFading[i].IsVoice())
                            {
                                mSoundsOtherFading[i].ChangeVolume(mSoundsOtherFading[i].volume);
                            }
                        }
                    }
                }
                break;
            // ALL only reaches the Master parameter and does nothing without the mixer.
            case SoundParameter.Category.ALL:
                if (IsUsingMixer)
                {
                    mixerMaster.audioMixer.SetFloat(VOLUME_MASTER, volume);
                }
                break;
        }
    }

    public void SetMixerVolume(SoundParameter.Category category, float volume)
    {
        // Writes an absolute value to a category's parameter without using the defaults. Unlike
        // ChangeMixerVolume, it leaves a running BGM mixer fade active; UpdateMixer applies that
        // fade through this method every frame, so it overwrites the BGM value.
        if (!IsUsingMixer)
        {
            return;
        }
        switch (category)
        {
            case SoundParameter.Category.BGM:
                mixerBGM.audioMixer.SetFloat(VOLUME_BGM, volume);
                break;
            case SoundParameter.Category.ME:
                mixerME.audioMixer.SetFloat(VOLUME_ME, volume);
                break;
            case SoundParameter.Category.SE:
                mixerSE.audioMixer.SetFloat(VOLUME_SE, volume);
                break;
            case SoundParameter.Category.Voice:
            case SoundParameter.Category.CharacterHomeVoice:
            case SoundParameter.Category.CharacterBattleVoice:
                mixerVoice.audioMixer.SetFloat(VOLUME_VOICE, volume);
                break;
            case SoundParameter.Category.ALL:
                mixerMaster.audioMixer.SetFloat(VOLUME_MASTER, volume);
                break;
        }
    }

    public void ChangeMixerVolumeAtFade(SoundParameter.Category category, float targetVolumeOffset, float duration)
    {
        // Only BGM is handled. The fade starts from the parameter's current value and heads for
        // the setup default plus the offset; for example, a default of -5 and an offset of -10
        // give a target of -15. Starting a new fade replaces any running one.
        if (!IsUsingMixer)
        {
            return;
        }
        switch (category)
        {
            case SoundParameter.Category.BGM:
                mixerBGMFadeDuration = duration;
                mixerBGMFadeElapedTime = 0;
                mixerBGM.audioMixer.GetFloat(VOLUME_BGM, out mixerBGMFadeStartVolume);
                mixerBGMFadeTargetVolume = mixerDefaultVolumeBGM + targetVolumeOffset;
                break;
        }
    }

    public void RestoreMixerVolumeAtFade(SoundParameter.Category category, float duration)
    {
        // Fades BGM back to its setup default by fading to a zero offset.
        if (!IsUsingMixer)
        {
            return;
        }
        switch (category)
        {
            case SoundParameter.Category.BGM:
                ChangeMixerVolumeAtFade(SoundParameter.Category.BGM, 0f, duration);
                break;
        }
    }

    public void ChangeMixerVolume(SoundParameter.Category category, float offsetVolume)
    {
        // Sets a category to its setup default plus the offset at once. For BGM it also cancels a
        // running mixer fade, so UpdateMixer won't overwrite the new value.
        if (!IsUsingMixer)
        {
            return;
        }
        switch (category)
        {
            case SoundParameter.Category.BGM:
                mixerBGM.audioMixer.SetFloat(VOLUME_BGM, mixerDefaultVolumeBGM + offsetVolume);
                mixerBGMFadeElapedTime = -1;
                break;
            case SoundParameter.Category.ME:
                mixerME.audioMixer.SetFloat(VOLUME_ME, mixerDefaultVolumeME + offsetVolume);
                break;
            case SoundParameter.Category.SE:
                mixerSE.audioMixer.SetFloat(VOLUME_SE, mixerDefaultVolumeSE + offsetVolume);
                break;
            case SoundParameter.Category.Voice:
            case SoundParameter.Category.CharacterHomeVoice:
            case SoundParameter.Category.CharacterBattleVoice:
                mixerVoice.audioMixer.SetFloat(VOLUME_VOICE, mixerDefaultVolumeVoice + offsetVolume);
                break;
            case SoundParameter.Category.ALL:
                mixerMaster.audioMixer.SetFloat(VOLUME_MASTER, mixerDefaultVolumeMaster + offsetVolume);
                break;
        }
    }

    public void RestoreMixerVolume(SoundParameter.Category category)
    {
        // Sets a category back to the default read in SetupMixer, and cancels a BGM mixer fade in
        // the same way as ChangeMixerVolume.
        if (!IsUsingMixer)
        {
            return;
        }
        switch (category)
        {
            case SoundParameter.Category.BGM:
                mixerBGM.audioMixer.SetFloat(VOLUME_BGM, mixerDefaultVolumeBGM);
                mixerBGMFadeElapedTime = -1;
                break;
            case SoundParameter.Category.ME:
                mixerME.audioMixer.SetFloat(VOLUME_ME, mixerDefaultVolumeME);
                break;
            case SoundParameter.Category.SE:
                mixerSE.audioMixer.SetFloat(VOLUME_SE, mixerDefaultVolumeSE);
                break;
            case SoundParameter.Category.Voice:
            case SoundParameter.Category.CharacterHomeVoice:
            case SoundParameter.Category.CharacterBattleVoice:
                mixerVoice.audioMixer.SetFloat(VOLUME_VOICE, mixerDefaultVolumeVoice);
                break;
            case SoundParameter.Category.ALL:
                mixerMaster.audioMixer.SetFloat(VOLUME_MASTER, mixerDefaultVolumeMaster);
                break;
        }
    }

    private void FadeoutSounds()
    {
        // Volume falls linearly from the sound's base volume to zero over its duration; for
        // example, a base of 0.8 with a duration of 0.5 gives 0.4 after 0.25 seconds. Once the
        // duration has passed, the sound is stopped and its channel released. Walking backwards
        // lets StopSound remove entries during the loop.
        for (int i = mSoundsBGMFading.Count - 1; i >= 0; i--)
        {
            float elapsedTime = Time.time - mSoundsBGMFading[i].FadeoutStartTime;
            if (elapsedTime < mSoundsBGMFading[i].FadeoutDuration)
            {
                mSoundsBGMFading[i].ChangeVolume(mSoundsBGMFading[i].volume * (1f - elapsedTime / mSoundsBGMFading[i].FadeoutDuration));
            }
            else
            {
                StopSound(mSoundsBGMFading[i], mSoundsBGMFading, false, DEFAULT_FADEOUT_DURATION_OTHER);
            }
        }

        for (int i = mSoundsOtherFading.Count - 1; i >= 0; i--)
        {
            float elapsedTime = Time.time - mSoundsOtherFading[i].FadeoutStartTime;
            if (elapsedTime < mSoundsOtherFading[i].FadeoutDuration)
            {
                mSoundsOtherFading[i].ChangeVolume(mSoundsOtherFading[i].volume * (1f - elapsedTime / mSoundsOtherFading[i].FadeoutDuration));
            }
            else
            {
                StopSound(mSoundsOtherFading[i], mSoundsOtherFading, false, DEFAULT_FADEOUT_DURATION_OTHER);
            }
        }

    }

    private void RemoveAllNotPlayingSounds()
    {
        // Reclaims the channels of sounds that are no longer playing, doing by hand what StopSound
        // does for an immediate stop. Fading lists are skipped; only FadeoutSounds or the stop
        // methods release those.
        for (int i = mSoundsSE.Count - 1; i >= 0; i--)
        {
            if (!mSoundsSE[i].IsPlaying())
            {
                if (soundsLookup.ContainsKey(mSoundsSE[i].id))
                {
                    soundsLookup.Remove(mSoundsSE[i].id);
                }
                mSoundsSE[i].ClearAudioClip();
                mAudioSourcesUnused.Push(mSoundsSE[i].Source);
                mSoundsSE.RemoveAt(i);
            }
        }

        for (int i = mSoundsME.Count - 1; i >= 0; i--)
        {
            if (!mSoundsME[i].IsPlaying())
            {
                if (soundsLookup.ContainsKey(mSoundsME[i].id))
                {
                    soundsLookup.Remove(mSoundsME[i].id);
                }
                mSoundsME[i].ClearAudioClip();
                mAudioSourcesUnused.Push(mSoundsME[i].Source);
                mSoundsME.RemoveAt(i);
            }
        }

        for (int i = mSoundsBGM.Count - 1; i >= 0; i--)
        {
            if (!mSoundsBGM[i].IsPlaying())
            {
                if (soundsLookup.ContainsKey(mSoundsBGM[i].id))
                {
                    soundsLookup.Remove(mSoundsBGM[i].id);
                }
                mSoundsBGM[i].ClearAudioClip();
                mAudioSourcesUnused.Push(mSoundsBGM[i].Source);
                mSoundsBGM.RemoveAt(i);
            }
        }
    }

    private bool TryGetAudioSourceAndParam(Sound sound, out AudioSource audio, out SoundParameter param)
    {
        audio = null;
        param = null;

        // Fails with a log when the parameters can't be found; UpdateSounds then leaves
        // sourceNeedsUpdate set.
        if (!TryGetSoundParameter(sound.assetName, out param))
        {
            Debug.LogError("Cannot find sound parameter file. Sound name is " + sound.assetName);
            return false;
        }

        // Create or Get audio source from cache.
        bool ret = true;
        // A cache hit moves the source to the front of its use-case recency list, which keeps the
        // least recently used entry at the end for eviction.
        if (sound.cache)
        {
            LinkedList<AudioSource> manageList = null;
            // Only the cache for the sound's own use case is checked. A cached sound that belongs
            // to none of the three use cases gets a new source every time.
            if (sound.IsCommonAsset() && cacheCommonAudio.TryGetValue(sound.assetName, out audio))
            {
                manageList = cacheCommonManageList;
            }
            else if (sound.IsBattleAsset() && cacheBattleAudio.TryGetValue(sound.assetName, out audio))
            {
                manageList = cacheBattleManageList;
            }
            else if (sound.IsHomeAsset() && cacheHomeAudio.TryGetValue(sound.assetName, out audio))
            {
                manageList = cacheHomeManageList;
            }
            if (manageList != null && audio != null)
            {
                manageList.Remove(audio);
                manageList.AddFirst(new LinkedListNode<AudioSource>(audio));
            }
        }

        if (audio == null)
        {
            audio = Sound.CreateAudioSource(sound.assetName, sound.IsBGM(), sound.IsCharacterHomeVoice(), sound.IsCharacterBattleVoice());
            if (sound.cache && audio != null)
            {
                // One-shot assets are not added to any cache, so each of their plays creates a
                // fresh source.
                if (!sound.IsOneShotAsset())
                {
                    LinkedList<AudioSource> manageList = null;
                    Dictionary<string, AudioSource> cacheMap = null;
                    int maxCacheSize = 0;
                    if (sound.IsCommonAsset())
                    {
                        manageList = cacheCommonManageList;
                        cacheMap = cacheCommonAudio;
                        maxCacheSize = CACHE_SIZE_COMMON;
                    }
                    else if (sound.IsBattleAsset())
                    {
                        manageList = cacheBattleManageList;
                        cacheMap = cacheBattleAudio;
                        maxCacheSize = CACHE_SIZE_BATTLE;
                    }
                    else if (sound.IsHomeAsset())
                    {
                        manageList = cacheHomeManageList;
                        cacheMap = cacheHomeAudio;
                        maxCacheSize = CACHE_SIZE_HOME;
                    }
                    if (manageList != null)
                    {
                        cacheMap[sound.assetName] = audio;
                        manageList.AddFirst(new LinkedListNode<AudioSource>(audio));
                        // Past the limit, the last list node (the least recently used) is dropped;
                        // for example, adding a 21st common source leaves 20 in the list.
                        if (manageList.Count > maxCacheSize)
                        {
                            LinkedListNode<AudioSource> node = manageList.Last;
                            cacheMap.Remove(node.Value.name);
                            manageList.RemoveLast();
                        }
                    }
                }
            }
        }

        if (audio == null)
        {
            // A null source from creation is logged and reported as a failure, and the sound is
            // left to retry on the next frame.
            Debug.LogError("SoundEngine : Couldn't load audio file: '" + sound.assetName);
            ret = false;
        }
        return ret;
    }

    private bool TryGetSoundParameter(string assetName, out SoundParameter param)
    {
        // Found parameters are cached by asset name. A null result is not cached, so a missing
        // parameter is looked up again on every call.
        bool ret = true;
        param = null;
        if (cacheSoundParameters.ContainsKey(assetName))
        {
            param = cacheSoundParameters[assetName];
        }
        else
        {
            param = Sound.CreateSoundParameter(assetName);
            if (param != null)
            {
                cacheSoundParameters[assetName] = param;
            }
        }
        if (param == null)
        {
            ret = false;
        }

        return ret;
    }

    private bool StopLowestPrioritySound(List<Sound> sounds, int minimunPriority)
    {
        // Stops at once the sound whose priority number most exceeds the threshold. Returns false
        // when the list is empty or no sound exceeds the threshold.
        bool ret = false;
        if (sounds.Count > 0)
        {
            int indexOfLowestPrioritySE = IndexOfSoundWithLowestPriority(sounds, minimunPriority);
            if (indexOfLowestPrioritySE >= 0)
            {
                StopSound(sounds[indexOfLowestPrioritySE], sounds, false, DEFAULT_FADEOUT_DURATION_OTHER);
                ret = true;
            }
        }
        return ret;
    }

    private int IndexOfSoundWithLowestPriority(List<Sound> sounds, int minimunPriority)
    {
        // Larger numbers count as lower priority: this finds the largest priority strictly above
        // the threshold, and the first one found wins a tie. For priorities 3, 7, 5 and a
        // threshold of 4 it returns 1; with a threshold of 7 or more it returns -1.
        int lowestPriority = minimunPriority;
        int index = -1;
        for (int i = 0; i < sounds.Count; i++)
        {
            Sound s = sounds[i];
            if (s.priority > lowestPriority)
            {
                lowestPriority = s.priority;
                index = i;
            }
        }

        return index;
    }

    private bool CanAddedSoundList(List<Sound> sounds, Sound sound, out int replaceIndex, out bool isRetry)
    {
        // Counts copies of the same asset already in the list against canPlayingNumberOfSameSound,
        // with the new sound counted too. A copy with the same request time marks a duplicate,
        // which is refused without retry. An exclusive sound is refused once the limit is passed
        // and never retries. A non-exclusive sound past the limit is accepted with retry, and
        // replaceIndex names the copy requested earliest. For example, a limit of 2, copies
        // requested at 1.0 and 2.0, and a new request at 3.0 return true with index 0.
        int matchCount = 1;
        float lastRequestTime = sound.requestTime;
        bool exclusive = sound.exclusive;
        bool isAlreadyExist = false;

        isRetry = !exclusive;
        replaceIndex = -1;

        for (int i = 0; i < sounds.Count; i++)
        {
            if (sound.assetName == sounds[i].assetName)
            {
                isAlreadyExist = true;
                if (sounds[i].requestTime == sound.requestTime)
                {
                    isRetry = false;
                    return false;
                }
                matchCount++;
                if (exclusive)
                {
                    isRetry = false;
                    if (sound.canPlayingNumberOfSameSound < matchCount)
                    {
                        return false;
                    }
                }
                else
                {
                    if (sounds[i].requestTime < lastRequestTime)
                    {
                        lastRequestTime = sounds[i].requestTime;
                        replaceIndex = i;
                    }
                    if (sound.canPlayingNumberOfSameSound < matchCount)
                    {
                        isRetry = true;
                        return true;
                    }
                }
            }
        }
        // Reaching the end means the limit wasn't passed, so no copy is replaced. isRetry is still
        // true for a non-exclusive sound, which lets the caller evict another sound when every
        // channel is busy.
        replaceIndex = -1;
        if (!isAlreadyExist)
        {
            return true;
        }
        return true;
    }

    private int IndexOfSoundInList(List<Sound> sounds, Sound sound, out int count)
    {
        // Returns the index of the same-asset copy requested earliest, provided it was requested
        // strictly before the given sound; otherwise -1. count is how many copies share the asset
        // name. PurgeRequestedSounds uses this to keep a BGM from being started twice.
        count = 0;
        int index = -1;
        float latestRequestTime = sound.requestTime;
        for (int i = 0; i < sounds.Count; i++)
        {
            if (sound.assetName.Equals(sounds[i].assetName))
            {
                count++;
                if (sounds[i].requestTime < latestRequestTime)
                {
                    latestRequestTime = sounds[i].requestTime;
                    index = i;
                }
            }
        }
        return index;
    }
}
