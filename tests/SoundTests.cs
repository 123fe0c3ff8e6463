// Sound engine bookkeeping (play, stop, current BGM) and the volumes and switches that Settings give it.
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Sound;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Tests
{
    /// <summary>A sound engine on a fresh player, with the sounds a test names in a Resources folder of its own.</summary>
    public abstract class SoundTest : EngineTest
    {
        /// <summary>
        /// A fresh folder per test instance keeps tests from seeing each other's assets.
        /// </summary>
        readonly string resources = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "Resources");
        readonly List<string> placed = new List<string>();

        protected SoundTest()
        {
            Resources.root = resources;
            // Drops any Settings left by an earlier test so this one loads its own.
            Settings.DestroyInstance();
        }

        public override void Dispose()
        {
            // Placing null over every path this test placed keeps those assets out of later tests.
            foreach (var p in placed) Resources.Place(p, null);
            Resources.root = null;
            Settings.DestroyInstance();
            base.Dispose();
        }

        static string Folder(string name)
        {
            // The prefix picks the folder: bgm_ goes to BGM, me_ to ME, and every other name,
            // voice_ included, to SE common.
            return name.StartsWith("bgm_") ? "Sounds/BGM/" : name.StartsWith("me_") ? "Sounds/ME/common/" : "Sounds/SE/common/";
        }

        /// <summary>The sound's parameter asset, as a file (more parameter fields as JSON members); with seconds > 0 also its prefab, an AudioSource holding a clip that long.</summary>
        protected AudioSource AddSound(string name, SoundParameter.Category category, float seconds, string moreFields = "")
        {
            var dir = Path.Combine(resources, Folder(name));
            Directory.CreateDirectory(dir);
            // moreFields is spliced in after maxNumber, so it must start with a comma, e.g.
            // ",\"loopStartTime\":10.0".
            File.WriteAllText(Path.Combine(dir, name + "_param.asset"),
                "{\"type\":\"Jalsato.Service.Noraneco.Sound.SoundParameter\",\"fields\":{\"category\":\"" + category + "\",\"useCase\":\"Common\",\"maxNumber\":2" + moreFields + "}}");
            // With no positive length only the parameter file exists and the caller gets null.
            if (seconds <= 0f) return null;
            var source = new GameObject(name).AddComponent<AudioSource>();
            // This 0.8 is the base that the Settings volume scales: 0.8 × 0.5 = 0.4 by default.
            source.volume = 0.8f;
            source.loop = category == SoundParameter.Category.BGM;
            // Mono at 44100 Hz, so 0.5 s is 22050 samples and 60 s is 2646000.
            source.clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
            // Recorded so Dispose can clear it again.
            Place(Folder(name) + name, source.gameObject);
            return source;
        }

        protected void Place(string path, UnityEngine.Object asset)
        {
            Resources.Place(path, asset);
            placed.Add(path);
        }

        protected static NoranecoSoundEngine Engine { get { return NoranecoSoundEngine.GetInstance(); } }

        protected static void Frames(int n)
        {
            for (int i = 0; i < n; i++) PlayerLoop.RunFrame();
        }

        /// <summary>The engine's channel that plays the clip of this prefab.</summary>
        protected static AudioSource Channel(AudioSource prefab)
        {
            // Single throws unless exactly one of the engine's channels holds this prefab's clip,
            // so a sound left on two channels fails the test here.
            return GameObject.Find("SoundEngine").GetComponents<AudioSource>().Single(s => s.clip == prefab.clip);
        }
    }

    public class SoundEngineBookkeeping : SoundTest
    {
        [Fact]
        public void PlayedSoundIsPlayingUntilStopped()
        {
            AddSound("se_common_ok", SoundParameter.Category.SE, 5f);
            Engine.Init(false);

            int id = Engine.Play("se_common_ok");
            Assert.True(id > 0);
            Assert.True(Engine.IsPlayingSoundId(id));
            Frames(5);
            Assert.True(Engine.IsPlayingSoundId(id));
            Assert.Equal(new[] { "se_common_ok" }, Engine.GetPlayingSounds());

            Engine.Stop(id);
            Assert.False(Engine.IsPlayingSoundId(id));
            Assert.Empty(Engine.GetPlayingSounds());
        }

        [Fact]
        public void SoundEndsWithItsClip()
        {
            AddSound("se_common_short", SoundParameter.Category.SE, 0.5f);
            Engine.Init(false);

            int id = Engine.Play("se_common_short");
            Frames(5);
            Assert.True(Engine.IsPlayingSoundId(id));
            // The 35 frames in all must outlast the 0.5 s clip, after which the engine drops the
            // id.
            Frames(30);
            Assert.False(Engine.IsPlayingSoundId(id));
            Assert.Empty(Engine.GetPlayingSounds());
        }

        [Fact]
        public void StopAllStopsOnlyThatCategory()
        {
            AddSound("se_common_a", SoundParameter.Category.SE, 5f);
            AddSound("se_common_b", SoundParameter.Category.SE, 5f);
            AddSound("bgm_op", SoundParameter.Category.BGM, 60f);
            Engine.Init(false);

            Engine.Play("se_common_a");
            Engine.Play("se_common_b");
            int bgm = Engine.Play("bgm_op");
            Frames(3);
            Assert.Equal(3, Engine.GetPlayingSounds().Count);

            Engine.StopAll(SoundParameter.Category.SE);
            Assert.Equal(new[] { "bgm_op" }, Engine.GetPlayingSounds());
            Assert.True(Engine.IsPlayingSoundId(bgm));

            Engine.StopAll(SoundParameter.Category.ALL);
            Assert.Empty(Engine.GetPlayingSounds());
            Assert.Null(Engine.currentBGM);
        }

        [Fact]
        public void NewBGMReplacesCurrentBGM()
        {
            AddSound("bgm_op", SoundParameter.Category.BGM, 60f);
            AddSound("bgm_battle_result", SoundParameter.Category.BGM, 60f);
            Engine.Init(false);

            Engine.Play("bgm_op");
            Frames(3);
            Assert.Equal("bgm_op", Engine.currentBGM);
            // Asking again for the BGM already playing is refused with -1.
            Assert.Equal(-1, Engine.Play("bgm_op"));

            // With true the old BGM stays as currentFadeBGM until its fade has ended.
            Engine.Play("bgm_battle_result", true);
            Assert.Equal("bgm_op", Engine.currentFadeBGM);
            Frames(3);
            Assert.Equal("bgm_battle_result", Engine.currentBGM);
            Frames(30);
            Assert.Null(Engine.currentFadeBGM);
            Assert.Equal(new[] { "bgm_battle_result" }, Engine.GetPlayingSounds());
        }

        [Fact]
        public void BGMWithALoopStartButNoLoopEnd_PlaysOnWithoutJumps()
        {
            // A loop start at 10 s with no loop end, in samples and in seconds: the position is left alone.
            var samples = AddSound("bgm_op", SoundParameter.Category.BGM, 60f, ",\"loopStartTimeSamples\":441000");
            var seconds = AddSound("bgm_battle_result", SoundParameter.Category.BGM, 60f, ",\"loopStartTime\":10.0");
            Engine.Init(false);

            Engine.Play("bgm_op");
            Frames(30);
            // After 30 frames the position is about 1 s; a jump to the 10 s loop start would leave
            // this range.
            Assert.InRange(Channel(samples).time, 0.5f, 1.5f);

            Engine.StopAll(SoundParameter.Category.BGM);
            Engine.Play("bgm_battle_result");
            Frames(30);
            Assert.InRange(Channel(seconds).time, 0.5f, 1.5f);
        }

        [Fact]
        public void SoundWhoseClipIsMissingIsDropped()
        {
            // Only the parameter file: the prefab is art and loads as null.
            AddSound("se_common_art", SoundParameter.Category.SE, 0f);
            Engine.Init(false);
            int exceptions = 0;
            // Only exceptions are counted; a missing prefab may log, but must not throw.
            Application.LogCallback count = (c, s, t) => { if (t == LogType.Exception) exceptions++; };
            Application.logMessageReceived += count;
            try
            {
                int id = Engine.Play("se_common_art");
                // The id is handed out before the prefab loads, so a missing clip still yields
                // one; an unknown name yields -1.
                Assert.True(id > 0);
                Frames(5);
                Assert.False(Engine.IsPlayingSoundId(id));
                Assert.Empty(Engine.GetPlayingSounds());
                Assert.Equal(-1, Engine.Play("se_common_unknown"));
            }
            finally
            {
                // In finally so a failed assert does not leave the handler on later tests.
                Application.logMessageReceived -= count;
            }
            Assert.Equal(0, exceptions);
        }
    }

    public class SoundSettings : SoundTest
    {
        static AudioMixer Mixer()
        {
            var mixer = new AudioMixer();
            foreach (var g in new[] { "Master", "Master/BGM", "Master/ME", "Master/SE", "Master/Voice", "Master/ConfigBGM", "Master/ConfigSE", "Master/ConfigVoice" })
                mixer.AddGroup(g);
            foreach (var f in new[] { "VolumeMaster", "VolumeBGM", "VolumeME", "VolumeSE", "VolumeVoice" })
                mixer.SetFloat(f, 0f);
            return mixer;
        }

        static float Get(AudioMixer mixer, string name)
        {
            float v;
            Assert.True(mixer.GetFloat(name, out v));
            return v;
        }

        [Fact]
        public void VolumesFromSettingsReachTheMixer()
        {
            var mixer = Mixer();
            Place(NoranecoSoundEngine.PATH_AUDIO_MIXER, mixer);
            // Saved before the settings load, so the loaded settings apply it.
            PlayerPrefs.SetFloat("ConfigSEVolume", 0.25f);
            Engine.Init(true);

            // Saved volumes apply when the settings load.
            Settings.SharedInstance();
            // Saved 0.25 gives -10; below, 0.75 gives 2.25 and 1 gives 4.5, checked to 3 places.
            Assert.Equal(-10f, Get(mixer, NoranecoSoundEngine.VOLUME_CONFIG_SE), 3);

            Settings.SharedInstance().SetBGMVolume(0.75f);
            Settings.SharedInstance().SetVoiceVolume(1f);
            Assert.Equal(2.25f, Get(mixer, NoranecoSoundEngine.VOLUME_CONFIG_BGM), 3);
            Assert.Equal(4.5f, Get(mixer, NoranecoSoundEngine.VOLUME_CONFIG_VOICE), 3);
            // The setter also saves the value.
            Assert.Equal(0.75f, PlayerPrefs.GetFloat("ConfigBGMVolume"));
        }

        [Fact]
        public void WithoutMixerVolumeScalesThePlayingSound()
        {
            var bgm = AddSound("bgm_op", SoundParameter.Category.BGM, 60f);
            Engine.Init(false);
            Engine.Play("bgm_op");
            Frames(3);
            // Without a mixer the channel volume is the prefab's 0.8 times the BGM setting, 0.5
            // until changed.
            Assert.Equal(0.8f * 0.5f, Channel(bgm).volume, 3);

            Settings.SharedInstance().SetBGMVolume(0.25f);
            Assert.Equal(0.8f * 0.25f, Channel(bgm).volume, 3);
        }

        [Fact]
        public void SoundsSwitchedOffAreStoppedAndRefused()
        {
            AddSound("se_common_ok", SoundParameter.Category.SE, 5f);
            AddSound("bgm_op", SoundParameter.Category.BGM, 60f);
            Engine.Init(false);
            int se = Engine.Play("se_common_ok");
            Engine.Play("bgm_op");
            Frames(3);

            Settings.SharedInstance().SetSE(false);
            // Switching off stops the sound at once, with no frame run.
            Assert.False(Engine.IsPlayingSoundId(se));
            Assert.Equal(-1, Engine.Play("se_common_ok"));

            // Voices load from bundles; switched off, the request is refused before any lookup.
            Settings.SharedInstance().SetVoice(false);
            Assert.Equal(-1, Engine.Play("voice_home_cha_001_002_hi"));
            // The switch is saved as an int, 0 for off.
            Assert.Equal(0, PlayerPrefs.GetInt("ConfigVoice"));

            Settings.SharedInstance().SetBGM(false);
            // Turning BGM off also clears the current BGM.
            Assert.Null(Engine.currentBGM);
            Assert.Equal(-1, Engine.Play("bgm_op"));
            Assert.Equal(0, PlayerPrefs.GetInt("ConfigBGM"));
        }
    }
}
