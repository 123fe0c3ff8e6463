/*
 * Shows one stage symbol on a quest map. It reduces a chapter's story node state to one of three
 * display states and tints the symbol mesh's shader properties, a connecting line, a particle
 * burst and a child effect mesh to match. Initialize stores the plate, page index and difficulty,
 * then SetChapter stores the chapter pair and calls UpdateStageState, which goes through SetState
 * to UpdateMeshColor. Difficulty is set first because the chapter property uses it to pick the
 * normal or hard chapter. The show, hide, select, clear and difficulty-change methods start
 * LeanTween value tweens whose update callbacks write shader values through setSymbolColor,
 * setSymbolFloat and setEffectColor.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// クエストマップのステージシンボル
	/// </summary>
	public class UIQuestMapSymbol : MonoBehaviour
	{
    /// <summary>
    /// Particle start colours that OnChangeDifficulty, OnStageClear and OnChangeCurrent use for the
    /// cleared and current states.
    /// </summary>
    protected static Color32 clearParticleColor = new Color32(0xAD, 0xFF, 0xFB, 0xFF);
    protected static Color32 currentParticleColor = new Color32(0xFF, 0xAD, 0xAD, 0xFF);

		protected static Color32 clearColor = new Color32(0xAD, 0xFF, 0xFB, 0xFF);
		/// <summary>
		/// The line renderer is tweened to one of these for the cleared and current states, and to
		/// Color.gray for Still.
		/// </summary>
		protected static Color32 lineClearColor = new Color32(0x87, 0xCD, 0xCE, 0xFF);
		protected static Color32 currentColor = new Color32(0xFF, 0xAD, 0xAD, 0xFF);
		protected static Color32 lineCurrentColor = new Color32(0xD5, 0x75, 0x78, 0xFF);

    /// <summary>
    /// Wave colours returned by GetSymbolWaveColor and used as tween start points; the Still state
    /// has black waves instead.
    /// </summary>
    protected static Color32 clearWaveColor = new Color32(0x58, 0x9E, 0xFF, 0xFF);
    protected static Color32 currentWaveColor = new Color32(0xFF, 0x58, 0x58, 0xFF);

    /// <summary>
    /// Flash colours written to _AddColor, which is tweened up from black and then back down to
    /// black.
    /// </summary>
    protected static Color32 clearSymbolColor = new Color32(0x8D, 0xDE, 0xFF, 0xFF);
    protected static Color32 currentSymbolColor = new Color32(0xB6, 0x60, 0x60, 0xFF);

    /// <summary>
    /// The effect tweens start from a copy of these with alpha set to 0, so the clear effect, whose
    /// own alpha is 128, only fades up to about half opacity.
    /// </summary>
    protected static Color32 clearEffectColor = new Color32(0x6D, 0xF3, 0xFF, 128);
    protected static Color32 currentEffectColor = new Color32(0xFF, 0x6D, 0x6D, 0xFF);

    /// <summary>
    /// Multiplied colour for the Still state, and the colour that OnSelectHideStart dims toward.
    /// </summary>
    protected static Color32 grayColor = new Color32(0x60, 0x60, 0x60, 0xFF);

		/// <summary>
		/// Story node states reduce to these: Clear and Complete become Cleared, New and Playable
		/// become Current, and Disable or any other value becomes Still.
		/// </summary>
		public enum StageState
		{
			Still,
			Cleared,
			Current,
		}

    public StagePlateItem plateItem;
    /// <summary>
    /// Picks which chapter the chapter property returns; it stays Normal until SetDifficulty runs.
    /// </summary>
    Master.StoryPart.QuestModeDifficulty difficulty = Master.StoryPart.QuestModeDifficulty.Normal;

    Player.Chapter chapterHard;

    public Player.Chapter chapter
    {
      // Any difficulty other than Normal returns the hard chapter, which may be null;
      // UpdateStageState and OnChangeDifficulty show a null chapter as Still.
      get { return difficulty == Master.StoryPart.QuestModeDifficulty.Normal ? originChapter : chapterHard; }
    }

		/// <summary> 元の章 </summary>
		public Player.Chapter originChapter { get; private set; }
		/// <summary>
		/// Set only in Initialize, from the normal chapter's master data; SetChapter does not
		/// change it.
		/// </summary>
		public int pageIndex { get; private set; }
		/// <summary>
		/// Depth of the normal chapter in its chain of from links, computed by GetChapterIndex.
		/// </summary>
		public int chapterIndex { get; private set; }

		/// <summary>
		/// Last display state applied; the difficulty-change tween reads it for the starting wave
		/// colour before replacing it.
		/// </summary>
		public StageState currentState;
		public ParticleSystem particle;
		public LineRenderer lineRenderer;
		public MeshRenderer symbolMesh;
		/// <summary>
		/// First MeshRenderer found on this object or its children in Awake; setEffectColor writes
		/// its _Color.
		/// </summary>
		MeshRenderer effectMesh;

		void Awake()
		{
			effectMesh = GetComponentInChildren<MeshRenderer>();
		}

		void OnDestroy()
		{
			// Cancels pending tweens so their callbacks stop writing to this object's materials.
			// Tweens bound to the effect object are cancelled separately, because they are
			// registered under that object.
			LeanTween.cancel(gameObject);
			if(effectMesh != null) LeanTween.cancel(effectMesh.gameObject);
		}

		/// <summary>
		/// Counts the from links back from the chapter's master entry. For a chain C3 to C2 to C1
		/// where C1.from is 0, it returns 2. A null chapter gives 0, and the walk stops early if a
		/// from id has no master entry.
		/// </summary>
		int GetChapterIndex(Player.Chapter chapter)
		{
			if (chapter == null)
				return 0;

			var index = 0;
			var element = Master.StoryChapter.Get(chapter.masterStoryChapter.id);
			while (element.from != 0)
			{
				element = Master.StoryChapter.Get(element.from);
				if (element == null)
					break;
				++index;
			}
			return index;
		}

    public void Initialize(Player.Chapter chapterNormal, Player.Chapter chapterHard, StagePlateItem plate, Master.StoryPart.QuestModeDifficulty difficulty)
    {
      plateItem = plate;
      // The normal chapter must not be null here because its page index is read directly.
      this.pageIndex = chapterNormal.masterStoryChapter.pageIndex;
      SetDifficulty(difficulty);
      SetChapter(chapterNormal, chapterHard);
    }

		/// <summary>
		/// 章データを設定する
		/// </summary>
		public void SetChapter(Player.Chapter chapterNormal, Player.Chapter chapterHard)
		{
			this.originChapter = chapterNormal;
      this.chapterHard = chapterHard;
			// The index always comes from the normal chapter, whatever the difficulty.
			this.chapterIndex = GetChapterIndex(this.originChapter);

      UpdateStageState();
		}

    /// <summary>
    /// シンボルの色を更新
    /// </summary>
    public void UpdateStageState()
    {
      var nodeState = StoryNodeState.Disable;

      if (chapter != null)
      {
        nodeState = chapter.currentState;

        // A chapter whose part is Disable is shown as Still, even if the chapter itself is
        // playable or cleared.
        if (chapter.part.currentState == StoryNodeState.Disable) nodeState = StoryNodeState.Disable;
      }

      switch (nodeState)
      {
        case StoryNodeState.Clear:
          SetState(StageState.Cleared);
          break;
        case StoryNodeState.Complete:
          SetState(StageState.Cleared);
          break;
        case StoryNodeState.Disable:
          SetState(StageState.Still);
          break;
        case StoryNodeState.New:
          SetState(StageState.Current);
          break;
        case StoryNodeState.Playable:
          SetState(StageState.Current);
          break;
        default:
          SetState(StageState.Still);
          break;
      }
    }

    public void SetDifficulty(Master.StoryPart.QuestModeDifficulty difficulty)
    {
      // Only stores the value and redraws nothing; the symbol shows the other chapter only after
      // UpdateStageState or OnChangeDifficulty runs.
      this.difficulty = difficulty;
    }

    /// <summary>
    /// マテリアルの色を更新
    /// </summary>
    protected void UpdateMeshColor(StageState state)
    {
      // Turns on the multiplied colour and sets calm waves first; only Current switches to faster,
      // stronger waves (speed 1 and strength 6 instead of 0.4 and 3).
      symbolMesh.material.SetFloat("_UseMultipliedColor", 1);

      symbolMesh.material.SetFloat("_WaveSpeed", 0.4f);
      symbolMesh.material.SetFloat("_WaveStrength", 3);

      var waveColor = (Color)GetSymbolWaveColor(state);
      var multipliedColor = (Color)GetSymbolMultipliedColor(state);

      // Cleared and Current pass 1 to _PlayAnimation, while Still and unknown states pass 0.
      switch (state)
      {
        case StageState.Cleared:
          setSymbolColor(new List<string> { "_WaveColor", "_MultipliedColor" }, new List<Color> { waveColor, multipliedColor }, 1);
          break;

        case StageState.Current:
          setSymbolColor(new List<string> { "_WaveColor", "_MultipliedColor" }, new List<Color> { waveColor, multipliedColor }, 1);
          symbolMesh.material.SetFloat("_WaveSpeed", 1f);
          symbolMesh.material.SetFloat("_WaveStrength", 6);
          break;

        case StageState.Still:
          setSymbolColor(new List<string> { "_WaveColor", "_MultipliedColor" }, new List<Color> { waveColor, multipliedColor }, 0);
          break;

        default:
          setSymbolColor(new List<string> { "_WaveColor", "_MultipliedColor" }, new List<Color> { waveColor, multipliedColor }, 0);
          break;
      }
    }

		/// <summary>
		/// ステートを変更
		/// </summary>
		public void SetState(StageState state)
		{
			// Applies the state at once without tweening; the On methods below animate instead.
			currentState = state;

			UpdateMeshColor(currentState);
		}

		/// <summary>
		/// 表示演出
		/// </summary>
		public virtual void OnShowStart()
		{
			var fromColor = Color.black;
      var toColor = (Color)GetSymbolMultipliedColor(currentState);
			// Fades _MultipliedColor from black to the state's colour over 0.2 × 0.5 / 0.3 ≈ 0.333
			// s, ending at grayColor for Still and at white for Cleared or Current.
			LeanTween.value(gameObject, fromColor, toColor, 0.2f * 0.5f / 0.3f).setEase(LeanTweenType.easeInSine).setOnUpdate(delegate(Color val)
			{
				setSymbolColor(new List<string> { "_MultipliedColor" }, new List<Color> { val }, 1);
			});
		}

    /// <summary>
    /// 表示演出後
    /// </summary>
    public void OnShowIdle()
    {
    }

		/// <summary>
		/// 遷移演出
		/// </summary>
		public void OnHideStart()
		{
			// Starts from the colour now on the material rather than from a state colour, then
			// fades to black in 0.5 / 3 ≈ 0.167 s.
			var fromColor = symbolMesh.material.GetColor("_MultipliedColor");
			var toColor = Color.black;
			LeanTween.value(gameObject, fromColor, toColor, 0.5f / 3f).setEase(LeanTweenType.easeOutExpo).setOnUpdate(delegate(Color val)
			{
				setSymbolColor(new List<string> { "_MultipliedColor" }, new List<Color> { val }, 1);
			});
		}

    /// <summary>
    /// 選択表示演出
    /// </summary>
    public void OnSelectShowStart()
    {
      var fromColor = symbolMesh.material.GetColor("_MultipliedColor");
      // Restores the state's multiplied colour and raises _Transparency from its current material
      // value to 1, both over about 0.167 s.
      var toColor = (Color)GetSymbolMultipliedColor(currentState);
      LeanTween.value(gameObject, fromColor, toColor, 0.5f / 3f).setEase(LeanTweenType.easeInOutExpo).setOnUpdate(delegate(Color val)
      {
        setSymbolColor(new List<string> { "_MultipliedColor" }, new List<Color> { val }, 1);
      });

      LeanTween.value(gameObject, symbolMesh.material.GetFloat("_Transparency"), 1f, 0.5f / 3f).setEase(LeanTweenType.easeInOutExpo).setOnUpdate(delegate(float val)
      {
        setSymbolFloat("_Transparency", val);
      });
    }

    /// <summary>
    /// 選択遷移演出
    /// </summary>
    public void OnSelectHideStart()
    {
      var fromColor = symbolMesh.material.GetColor("_MultipliedColor");
      var toColor = (Color)grayColor;
      LeanTween.value(gameObject, fromColor, toColor, 0.5f / 3f).setEase(LeanTweenType.easeInOutExpo).setOnUpdate(delegate(Color val)
      {
        setSymbolColor(new List<string> { "_MultipliedColor" }, new List<Color> { val }, 0);
      });

      // The transparency tween always starts at 1, whatever value the material holds now, and ends
      // at 0.8.
      LeanTween.value(gameObject, 1f, 0.8f, 0.5f / 3f).setEase(LeanTweenType.easeInOutExpo).setOnUpdate(delegate(float val)
      {
        setSymbolFloat("_Transparency", val);
      });
    }

		/// <summary>
		/// 街に表示する演出
		/// </summary>
		public void OnShowStreetStart()
		{
		}

    /// <summary>
    /// 難易度切り替え演出
    /// </summary>
    public void OnChangeDifficulty(StoryNodeState toState)
    {
      // With no chapter for this difficulty, both the symbol and the line animate as Still.
      if (chapter == null)
      {
        OnChangeDifficulty(StageState.Still, StageState.Still);
        return;
      }

      // toState sets the line's target and stays Still for unknown values.
      var stageState = StageState.Still;
      switch (toState)
      {
        case StoryNodeState.Clear:
          stageState = StageState.Cleared;
          break;
        case StoryNodeState.Complete:
          stageState = StageState.Cleared;
          break;
        case StoryNodeState.Disable:
          stageState = StageState.Still;
          break;
        case StoryNodeState.New:
          stageState = StageState.Current;
          break;
        case StoryNodeState.Playable:
          stageState = StageState.Current;
          break;
        default:
          break;
      }

      // The symbol's target comes from the selected chapter's own state, without the part check
      // that UpdateStageState makes. An unknown chapter state starts no animation at all.
      switch (chapter.currentState)
      {
        case StoryNodeState.Clear:
          OnChangeDifficulty(StageState.Cleared, stageState);
          break;
        case StoryNodeState.Complete:
          OnChangeDifficulty(StageState.Cleared, stageState);
          break;
        case StoryNodeState.Disable:
          OnChangeDifficulty(StageState.Still, stageState);
          break;
        case StoryNodeState.New:
          OnChangeDifficulty(StageState.Current, stageState);
          break;
        case StoryNodeState.Playable:
          OnChangeDifficulty(StageState.Current, stageState);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// シンボル色切り替え演出
    /// </summary>
    public virtual void OnChangeDifficulty(StageState state, StageState lineState)
    {
      // Default Color values are transparent black, and the tweens use them if state or lineState
      // is outside the three enum members.
      var particleColor = new Color();
      var lineToColor = new Color();

      var waveColor = (Color)GetSymbolWaveColor(state);

      Color toSymbolColor = new Color(), toEffectColor = new Color();
      var toSymbolMultipliedColor = (Color)GetSymbolMultipliedColor(state);
      switch (state)
      {
        case StageState.Cleared:
          particleColor = clearParticleColor;
          toSymbolColor = clearSymbolColor;
          toEffectColor = clearEffectColor;
          break;
        case StageState.Current:
          particleColor = currentParticleColor;
          toSymbolColor = currentSymbolColor;
          toEffectColor = currentEffectColor;
          break;
        case StageState.Still:
          particleColor = Color.white;
          toSymbolColor = Color.white;
          toEffectColor = Color.gray;
          break;
        default:
          break;
      }

      switch (lineState)
      {
        case StageState.Cleared:
          lineToColor = lineClearColor;
          break;
        case StageState.Current:
          lineToColor = lineCurrentColor;
          break;
        case StageState.Still:
          lineToColor = Color.gray;
          break;
        default:
          break;
      }

      var waveFromColor = new Color();

      // The wave tween starts from the colour of the state being left, so currentState must still
      // hold the old state here; it is overwritten just below.
      switch (currentState)
      {
        case StageState.Cleared:
          waveFromColor = clearWaveColor;
          break;

        case StageState.Current:
          waveFromColor = currentWaveColor;
          break;

        case StageState.Still:
          waveFromColor = Color.black;
          break;

        default:
          break;
      }

      currentState = state;

      // Refreshes the plate with the chapter for the current difficulty; plateItem must already
      // have been set by Initialize.
      plateItem.Initialize(chapter);

      //パーティクル
      var partisetting = particle.main;
      partisetting.startColor = (Color)particleColor;
      particle.Play();

      var lineMaterial = lineRenderer.material;
      // Blends from the line material's current colour to the target in about 0.167 s.
      LeanTween.value(lineRenderer.gameObject, lineMaterial.color, lineToColor, 0.5f / 3f).setEase(LeanTweenType.easeInOutExpo).setOnUpdate(delegate(Color val)
      {
        lineMaterial.color = val;
      });

      //波の色
      LeanTween.value(gameObject, waveFromColor, waveColor, 0.5f / 3f).setEase(LeanTweenType.easeInOutExpo).setOnUpdate(delegate(Color val)
      {
        // While the wave colour moves, _MultipliedColor is held at white, even for Still. Once
        // this 0.167 s tween ends, the second flash stage keeps writing the state's multiplied
        // colour, so that colour is what remains.
        setSymbolColor(new List<string> { "_WaveColor", "_MultipliedColor" }, new List<Color> { val, Color.white }, 1);
      });

      //　本体の色
      LeanTween.value(gameObject, Color.black, toSymbolColor, 0.1f).setEase(LeanTweenType.easeOutSine).setOnUpdate(delegate(Color val)
      {
        setSymbolColor(new List<string> { "_AddColor" }, new List<Color> { val }, 1);
      }).setOnComplete(delegate()
      {
        // Wave speed and strength change only when the 0.1 s flash-in finishes, using the state
        // already stored in currentState.
        if (currentState == StageState.Current)
        {
          symbolMesh.material.SetFloat("_WaveSpeed", 1f);
          symbolMesh.material.SetFloat("_WaveStrength", 6);
        }
        else
        {
          symbolMesh.material.SetFloat("_WaveSpeed", 0.4f);
          symbolMesh.material.SetFloat("_WaveStrength", 3);
        }

        // Fades _AddColor back to black over 0.17 / 0.3 ≈ 0.567 s.
        LeanTween.value(gameObject, toSymbolColor, Color.black, 0.17f / 0.3f).setEase(LeanTweenType.easeInOutSine).setOnUpdate(delegate(Color val)
        {
          setSymbolColor(new List<string> { "_AddColor", "_MultipliedColor" }, new List<Color> { val, toSymbolMultipliedColor }, 1);
        });
      });

      //エフェクトの色
      var effFromColor = toEffectColor;
      // The effect fades in from the same colour with zero alpha over 0.1 s, then back out over
      // about 0.567 s; the fade-out is bound to this object, not to the effect object.
      effFromColor.a = 0;
      LeanTween.value(effectMesh.gameObject, effFromColor, toEffectColor, 0.1f).setEase(LeanTweenType.easeOutSine).setOnUpdate(delegate(Color val)
      {
        setEffectColor(val);
      }).setOnComplete(delegate()
      {
        LeanTween.value(gameObject, toEffectColor, effFromColor, 0.17f / 0.3f).setEase(LeanTweenType.easeInOutSine).setOnUpdate(delegate(Color val)
        {
          setEffectColor(val);
        });
      });
    }

    /// <summary>
    /// クリア時の演出
    /// </summary>
    public void OnStageClear()
    {
      // Plays the move into the cleared look from Current, since the wave tween starts at
      // currentWaveColor. currentState is left as it was.
      var partisetting = particle.main;
      partisetting.startColor = (Color)clearParticleColor;
      particle.Play();

      symbolMesh.material.SetFloat("_WaveSpeed", 0.4f);
      symbolMesh.material.SetFloat("_WaveStrength", 3);

      var lineMaterial = lineRenderer.material;
      LeanTween.value(lineRenderer.gameObject, lineMaterial.color, lineClearColor, 0.5f / 3f).setEase(LeanTweenType.easeInOutExpo).setOnUpdate(delegate(Color val)
      {
        lineMaterial.color = val;
      });

      // GetSymbolWaveColor returns a Color32, which converts implicitly to Color for the tween's
      // end point.
      LeanTween.value(gameObject, currentWaveColor, GetSymbolWaveColor(StageState.Cleared), 0.5f / 3f).setEase(LeanTweenType.easeInOutExpo).setOnUpdate(delegate(Color val)
      {
        setSymbolColor(new List<string> { "_WaveColor", "_MultipliedColor" }, new List<Color> { val, GetSymbolMultipliedColor(StageState.Cleared) }, 1);
      });

      LeanTween.value(gameObject, Color.black, clearSymbolColor, 0.1f).setEase(LeanTweenType.easeOutSine).setOnUpdate(delegate(Color val)
      {
        setSymbolColor(new List<string> { "_AddColor" }, new List<Color> { val }, 1);
      }).setOnComplete(delegate()
      {
        LeanTween.value(gameObject, clearSymbolColor, Color.black, 0.17f / 0.3f).setEase(LeanTweenType.easeInOutSine).setOnUpdate(delegate(Color val)
        {
          setSymbolColor(new List<string> { "_AddColor" }, new List<Color> { val }, 1);
        });
      });

      var effFromColor = clearEffectColor;
      effFromColor.a = 0;
      LeanTween.value(effectMesh.gameObject, effFromColor, clearEffectColor, 0.1f).setEase(LeanTweenType.easeOutSine).setOnUpdate(delegate(Color val)
      {
        setEffectColor(val);
      }).setOnComplete(delegate()
      {
        LeanTween.value(gameObject, clearEffectColor, effFromColor, 0.17f / 0.3f).setEase(LeanTweenType.easeInOutSine).setOnUpdate(delegate(Color val)
        {
          setEffectColor(val);
        });
      });
    }

    /// <summary>
    /// 最前線に変化したときの演出
    /// </summary>
    public void OnChangeCurrent()
    {
      //次ステージのパーティクルの色
      var partisetting = particle.main;
      // Unlike the cleared transition, the wave tween here starts from black, the Still wave
      // colour, and currentState becomes Current only after every tween has been started.
      partisetting.startColor = (Color)currentParticleColor;
      particle.Play();

      //次ステージの波を追加
      symbolMesh.material.SetFloat("_WaveSpeed", 1f);
      symbolMesh.material.SetFloat("_WaveStrength", 6);

      var lineMaterial = lineRenderer.material;
      LeanTween.value(lineRenderer.gameObject, lineMaterial.color, lineCurrentColor, 0.5f / 3f).setEase(LeanTweenType.easeInOutExpo).setOnUpdate(delegate(Color val)
      {
        // Like the other line tweens, this one writes the material's main colour.
        lineMaterial.color = val;
      });

      //波の色
      LeanTween.value(gameObject, Color.black, currentWaveColor, 0.5f / 3f).setEase(LeanTweenType.easeInOutExpo).setOnUpdate(delegate(Color val)
      {
        setSymbolColor(new List<string> { "_WaveColor", "_MultipliedColor" }, new List<Color> { val, Color.white }, 1);
      });

      //本体の色
      LeanTween.value(gameObject, Color.black, currentSymbolColor, 0.1f).setEase(LeanTweenType.easeOutSine).setOnUpdate(delegate(Color val)
      {
        setSymbolColor(new List<string> { "_AddColor" }, new List<Color> { val }, 1);
      }).setOnComplete(delegate()
      {
        LeanTween.value(gameObject, currentSymbolColor, Color.black, 0.17f / 0.3f).setEase(LeanTweenType.easeInOutSine).setOnUpdate(delegate(Color val)
        {
          setSymbolColor(new List<string> { "_AddColor" }, new List<Color> { val }, 1);
        });
      });

      //エフェクトの色
      var effFromColor = currentEffectColor;
      effFromColor.a = 0;
      // This effect fade-in is bound to this object rather than to the effect mesh's object.
      LeanTween.value(gameObject, effFromColor, currentEffectColor, 0.1f).setEase(LeanTweenType.easeOutSine).setOnUpdate(delegate(Color val)
      {
        setEffectColor(val);
      }).setOnComplete(delegate()
      {
        LeanTween.value(gameObject, currentEffectColor, effFromColor, 0.17f / 0.3f).setEase(LeanTweenType.easeInOutSine).setOnUpdate(delegate(Color val)
        {
          setEffectColor(val);
        });
      });

      currentState = StageState.Current;
    }

    protected void setSymbolColor(List<string> propertyNameList, List<Color> colorList, float playAnimation)
    {
      // Renderer.material gives this renderer its own material instance, so these writes change
      // only this symbol.
      symbolMesh.material.SetFloat("_PlayAnimation", playAnimation);

      // Names and colours pair by index, so colorList needs at least as many entries as
      // propertyNameList, or the list indexer throws.
      for (int i = 0; i < propertyNameList.Count; ++i)
      {
        symbolMesh.material.SetColor(propertyNameList[i], colorList[i]);
      }
    }

    private void setSymbolFloat(string propertyName, float value)
    {
      symbolMesh.material.SetFloat(propertyName, value);
    }

    private void setEffectColor(Color color)
    {
      effectMesh.material.SetColor("_Color", color);
    }

		/// <summary>
		/// タップした時に通知される
		/// </summary>
		public void SetOnTapAction(Action<Player.Chapter, Player.Chapter> action)
		{
			// Replaces any earlier handler. The callback gets the normal chapter first and the
			// chapter for the current difficulty second, both read at tap time.
			plateItem.button.onUpAction = () => { action(originChapter, chapter); };
		}

    protected virtual Color32 GetSymbolWaveColor(StageState state)
    {
      // Still and any unknown state map to black waves.
      switch (state)
      {
        case StageState.Cleared:
          return clearWaveColor;
        case StageState.Current:
          return currentWaveColor;
        case StageState.Still:
          return Color.black;
        default:
          return Color.black;
      }
    }

    protected virtual Color32 GetSymbolMultipliedColor(StageState state)
    {
      // Still maps to grayColor, which dims the symbol; Cleared and Current multiply by white,
      // which leaves the colour unchanged.
      switch (state)
      {
        case StageState.Cleared:
          return Color.white;
        case StageState.Current:
          return Color.white;
        case StageState.Still:
          return grayColor;
        default:
          return grayColor;
      }
    }
	}
}
