/*
 * Plays the upgrade presentation for one character: a level-up path with floating labels,
 * particles and mesh color pulses, or a skill-upgrade path with a color fade, a particle, an
 * emotion and a special voice. StartUpgradeAnimation is the entry point; it stores the mode, the
 * finish callback and the model's renderers, then OnEntryAnimation schedules the timeline through
 * Invoke. The timed steps share charaMeshRenderer, weaponMeshList, homeBaseEffect and the statusUp
 * visuals. The voice steps read the character set by Init(ICharacter), so that call must come
 * first. Init() resets the status overlay and the label wrap so each run starts from the same
 * state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class CharaUpgradeCharaWidget : Widget {
	public RectTransform levelUp;
	public UIImage rare;
	public UIText  charaName;
	public RectTransform features;
	public CommonButtonWidget evolve;
	public CharaUpgradeStatusWidget statusWidget;

	public ParticleSystem levelUpParticle;
	public ParticleSystem levelUpSubEmitter;
	public ParticleSystem skillParticle;
	public Animator levelUpAnimator;
	public CanvasGroup statusUpDone;
	public UIImage levelUpCompleteLabel;
	public UIImage skillUpgradeCompleteLabel;
	public UIImage statusUpSuccess;
	public GameObject levelUpWrap;
	public UIImage illustration;
	public UIImage levelUpLabel;
	public MeshRenderer homeBaseEffect;
	public Animator upgradeEffectAnimator;

	private List<UIImage> levelUpLabels;
	private Vector3 levelUpWrapPos;

	private void Awake()
	{
		// Caches the wrap's starting position; OnLevelUpShow moves the wrap upward and Init() puts
		// it back here, so without this cache each run would start higher than the last.
		levelUpWrapPos = levelUpWrap.transform.localPosition;
	}
	
	/// <summary>
	/// Takes the body's skinned renderer and the first Animator found under the model, then resets
	/// the overlay. weaponMeshList is not filled here and keeps whatever it was given.
	/// </summary>
	public void InitializeAnimation(UICharacter chara){
		
		charaModel = chara.gameObject;
		charaMeshRenderer = chara.GetComponentInChildren<SkinnedMeshRenderer>();
		charaAnimator = chara.GetComponentInChildren<Animator>();
		
		uiCharacter = chara;
		
		Init();
	}
	
	public void OnEntryAnimation(){
		Init();
		// Invoke calls methods by name, so renaming any of these handlers silently drops its step.
		// Level-up timeline: start at 0s, labels at 0.3s, voice at 1.2s, finish callback at 2s;
		// OnLevelUpShow schedules its own hide and completion steps.
		if(isLevelUp){
			Invoke("OnLevelUpStart",0);
			Invoke("OnLevelUpShow", 0.3f);
			Invoke("OnFinishAnimation", 2);
			Invoke("OnPlayVoice",1.2f);
			levelUpCompleteLabel.gameObject.SetActive(true);
			skillUpgradeCompleteLabel.gameObject.SetActive(false);
		}else{
			// Skill timeline: color fade and particle at 0s, emotion at 0.1s, voice at 0.8s,
			// status overlay at 1s, finish callback at 2.5s.
			Invoke("OnSkillUpgradeStart",0);
			Invoke("OnCharaEmotion",0.1f);
			Invoke("OnFinishAnimation", 2.5f);
			Invoke("OnPlaySpecialVoice",0.8f);
			Invoke("OnUpgradeComplete",1f);
			levelUpCompleteLabel.gameObject.SetActive(false);
			skillUpgradeCompleteLabel.gameObject.SetActive(true);
		}
	
	}
	
	public void OnPlayVoice(){
		// Builds the voice cue name from the character's asset name, so Init(ICharacter) must have
		// set character before this runs.
		var asset = Jalsato.Service.Noraneco.Master.Asset.Get(character.masterObject.masterAssetId);
		NoranecoSoundEngine.GetInstance().Play("voice_home_"+asset.assetName+"_lv_up",false);
	}
	
	public void OnPlaySpecialVoice(){
		var asset = Jalsato.Service.Noraneco.Master.Asset.Get(character.masterObject.masterAssetId);
		NoranecoSoundEngine.GetInstance().Play("voice_home_"+asset.assetName+"_sp_lv_up",false);
	}
	
	public void OnFinishAnimation(){
		// Runs the callback stored by StartUpgradeAnimation, so that method must have been called
		// first.
		onFinishAnimation();
	}
	
	public void Init(){
		// Zeroes the overlay's alpha and makes statusUpSuccess white with zero alpha, so the
		// tweens in OnUpgradeComplete start from invisible.
		Color tmpColor = Color.white;
		tmpColor.a = 0;
		statusUpDone.alpha = 0;
		statusUpSuccess.color = tmpColor;
		levelUpWrap.transform.localPosition = levelUpWrapPos;
	}
	
	public void OnSkillUpgradeStart(){
		// A mesh is tweened only if its material exposes _AddColor; the value goes from a warm
		// tint to black over 1s and is written every frame through the setter.
		if(charaMeshRenderer != null && charaMeshRenderer.material != null && charaMeshRenderer.material.HasProperty("_AddColor")){
			LeanTween.value(charaMeshRenderer.gameObject, new Color32(165,125,100,255), Color.black, 1)
			.setEase(LeanTweenType.easeInOutSine)
			.setOnUpdate( (Color val)=>{
				setMeshAddColor(val,charaMeshRenderer);
			});
		}
		
		//武器メッシュに対して
		for(var i = 0; i < weaponMeshList.Count; i++){
			var weaponMeshRenderer = weaponMeshList[i];
			if(weaponMeshRenderer != null && weaponMeshRenderer.material != null && weaponMeshRenderer.material.HasProperty("_AddColor")){
				LeanTween.value(weaponMeshRenderer.gameObject, new Color32(165,125,100,255), Color.black, 1)
				.setEase(LeanTweenType.easeInOutSine)
				.setOnUpdate( (Color val)=>{
					setWeaponMeshAddColor(val,weaponMeshRenderer);
				});
			}
		}
		
		// Playing from normalized time 0 on layer 0 restarts the state even if it is already
		// playing.
		upgradeEffectAnimator.Play("ShowStart_Skill",0,0);
		
		skillParticle.Play();
		
	}
	
	public void OnCharaEmotion(){
		
		uiCharacter.PlayHomeEmotion();
	}
	
	public void OnLevelUpStart(){
		levelUpParticle.Play();
		levelUpSubEmitter.Play();
		
		// Starts from the current tint, so a repeated run blends from wherever the last one
		// stopped, and reaches the level-up tint in 0.25s; OnUpgradeComplete later moves it to a
		// second tint.
		LeanTween.value(homeBaseEffect.gameObject, homeBaseEffect.material.GetColor("_TintColor"), new Color32(109,255,116,202), 0.25f)
			.setEase(LeanTweenType.easeInOutSine)
			.setOnUpdate( (Color val)=>{
				setMeshTintColor(val,homeBaseEffect);
			});
	
		// Raises body and weapons from black to the base glow over 0.6s; OnLevelUpShow pulses back
		// to this same color and finally fades to black.
		if(charaMeshRenderer != null && charaMeshRenderer.material != null && charaMeshRenderer.material.HasProperty("_AddColor")){
			LeanTween.value(charaMeshRenderer.gameObject, Color.black,new Color32(60,84,60,255), 0.6f)
			.setEase(LeanTweenType.easeInOutSine)
			.setOnUpdate( (Color val)=>{
				setMeshAddColor(val,charaMeshRenderer);
			});
		}
		
		//武器メッシュに対して
		for(var i = 0; i < weaponMeshList.Count; i++){
			var weaponMeshRenderer = weaponMeshList[i];
			if(weaponMeshRenderer != null && weaponMeshRenderer.material != null && weaponMeshRenderer.material.HasProperty("_AddColor")){
				LeanTween.value(weaponMeshRenderer.gameObject, Color.black,new Color32(60,84,60,255), 0.6f)
				.setEase(LeanTweenType.easeInOutSine)
				.setOnUpdate( (Color val)=>{
					setWeaponMeshAddColor(val,weaponMeshRenderer);
				});
			}
		}
	
	}
	
	public void OnLevelUpShow(){
		
		
		int maxLevelLabelCount = statusWidget.GetMaxAddLv();
		int addLevel = statusWidget.GetAddLv();
		
		levelUpAnimator.Play("ShowStart",0,0);
		
		// Labels from an earlier run are destroyed before new ones are cloned, so repeated runs do
		// not pile up copies.
		if(levelUpLabels != null){
			for(int i = 0; i < levelUpLabels.Count; i++){
				if(levelUpLabels[i] != null){
					Destroy(levelUpLabels[i].gameObject);
				}
			}
		}
		
		levelUpLabels = new List<UIImage>();
		// The template is made transparent before cloning, so each clone starts invisible and only
		// shows through its fade-in tween.
		levelUpLabel.color = new Color(1,1,1,0);
		
		Vector3 tmpPos = levelUpLabel.gameObject.transform.localPosition;
		Vector3 labelStartPos = tmpPos;
		// Clones start 30 units below the template and rise from there.
		labelStartPos.y -= 30;
		
		// Label count is the maximum addable levels, raised to the actual added levels when those
		// are 20 or fewer: max 10 and added 15 gives 15 labels, while added 25 keeps the max
		// value.
		int levelLabelCount = maxLevelLabelCount;
		//20レベ以内だから標準に20じゃなくて、ちゃんと状況を見て数字を変えるの必要
		if(addLevel <= 20){
			levelLabelCount = Mathf.Max(addLevel, levelLabelCount);
		}
		
		//基準は上がったレベルに応じて決まる（流れの基準）
		
		performanceDuration = levelLabelCount * 0.12f;
		// Duration is 0.12s per label with a floor of minPerformanceDuration: 20 labels give 2.4s,
		// while 5 labels give 0.6s, raised to 1.3s.
		performanceDuration = Mathf.Max(performanceDuration, minPerformanceDuration);
		
		float factor = 1;
		// factor shortens the fades as the count grows: 5 labels give 0.75, so each fade lasts 0.1
		// + 0.2 × 0.75 = 0.25s; 20 labels give 0 and 0.1s fades.
		factor = (20 - levelLabelCount) / 20f;
		
		NoranecoSoundEngine.GetInstance().Play("se_home_chara_kyouka_levelup",false);
		
		for(int i = 0; i < levelLabelCount; i++){
			
			
		
			 GameObject tmp = GameObject.Instantiate(levelUpLabel.gameObject, Vector3.zero, new Quaternion()) as GameObject;
			tmp.transform.SetParent(levelUpLabel.gameObject.transform.parent);
			tmp.transform.localScale = Vector3.one;
			tmp.transform.localPosition = labelStartPos;
			
			//流れ基準
			float delay = i *( (performanceDuration - 0.4f) / (float)levelLabelCount);
			
			// Labels start in sequence over performanceDuration minus 0.4s: with 20 labels and
			// 2.4s, label i starts at i × 0.1s. Each fade-in start also replays the effect
			// animator and flashes the meshes, so the glow pulses once per label.
			LeanTween.color(tmp.GetComponent<RectTransform>(), Color.white,0.1f + 0.2f * factor)
				.setDelay(delay)
				.setOnStart(()=>{
					
					upgradeEffectAnimator.Play("ShowStart_LevelUp",0,0);
					
					if(charaMeshRenderer != null && charaMeshRenderer.material != null && charaMeshRenderer.material.HasProperty("_AddColor")){
						LeanTween.value(charaMeshRenderer.gameObject, new Color32(125,165,125,255),  new Color32(60,84,60,255), 0.1f)
						.setEase(LeanTweenType.easeInOutSine)
						.setOnUpdate( (Color val)=>{
							setMeshAddColor(val,charaMeshRenderer);
						});
					}
					
					//武器メッシュに対して
					for(var j = 0; j < weaponMeshList.Count; j++){
						var weaponMeshRenderer = weaponMeshList[j];
						if(weaponMeshRenderer != null && weaponMeshRenderer.material != null && weaponMeshRenderer.material.HasProperty("_AddColor")){
							LeanTween.value(weaponMeshRenderer.gameObject, new Color32(125,165,125,255),new Color32(60,84,60,255), 0.1f)
							.setEase(LeanTweenType.easeInOutSine)
							.setOnUpdate( (Color val)=>{
								setWeaponMeshAddColor(val,weaponMeshRenderer);
							});
						}
					}
					
				})
				.setEase(LeanTweenType.easeOutCirc);
			// The fade-out is delayed by exactly the fade-in time, so each label is fully visible
			// only for an instant.
			LeanTween.color(tmp.GetComponent<RectTransform>(), new Color(1,1,1,0), 0.1f + 0.2f * factor)
				.setDelay(delay + 0.1f + 0.2f * factor)
				.setEase(LeanTweenType.easeInOutCirc);
			
			// The expression reduces to 7 × i, so label i rises to 7i units above the template;
			// label 3 ends 21 units up.
			LeanTween.moveLocalY(tmp,tmpPos.y + levelLabelCount * 7f / levelLabelCount * i ,0.2f + 0.4f * factor)
				.setDelay(delay)
				.setEase(LeanTweenType.easeOutCirc);
			
			levelUpLabels.Add(tmp.GetComponent<UIImage>());
		}
		
		// The whole wrap drifts up linearly by 70 × count / 20 over the performance, e.g. 70 units
		// for 20 labels; Init() restores it from levelUpWrapPos.
		LeanTween.moveLocalY(levelUpWrap.gameObject, levelUpWrapPos.y + 70.0f*((float)levelLabelCount/20.0f),performanceDuration)
			.setEase(LeanTweenType.linear);
		
		if(charaMeshRenderer != null && charaMeshRenderer.material != null && charaMeshRenderer.material.HasProperty("_AddColor")){
			// A delay of performanceDuration − 0.6 makes this 0.6s return to black end exactly
			// when the performance does; with 1.3s it starts at 0.7s.
			LeanTween.value(charaMeshRenderer.gameObject, new Color32(60,84,60,255), Color.black, 0.6f)
			.setEase(LeanTweenType.easeInOutSine)
			.setDelay(
				performanceDuration - 0.6f)
			.setOnUpdate( (Color val)=>{
				setMeshAddColor(val,charaMeshRenderer);
			});
		}
		
		//武器メッシュに対して
		for(var i = 0; i < weaponMeshList.Count; i++){
			var weaponMeshRenderer = weaponMeshList[i];
			if(weaponMeshRenderer != null && weaponMeshRenderer.material != null && weaponMeshRenderer.material.HasProperty("_AddColor")){
				LeanTween.value(weaponMeshRenderer.gameObject, new Color32(60,84,60,255), Color.black, 0.6f)
				.setEase(LeanTweenType.easeInOutSine)
				.setDelay(
					performanceDuration - 0.6f)
				.setOnUpdate( (Color val)=>{
					setWeaponMeshAddColor(val,weaponMeshRenderer);
				});
			}
		}
		
		
		// Hide starts 0.5s before the performance ends and also plays the character's emotion; the
		// status overlay follows 0.3s after the end.
		Invoke("OnLevelUpHide",performanceDuration-0.5f);
		
		Invoke("OnUpgradeComplete", performanceDuration+0.3f);
	}
	
	public void OnLevelUpHide(){
		
		levelUpAnimator.Play("HideStart",0,0);
		
		OnCharaEmotion();
	}
	
	public void OnUpgradeComplete(){
		
		// statusUpDone fades in while growing from 0.8 to full scale over 0.8s, then from 0.8s
		// fades out while growing to 1.1, ending at 1.6s.
		LeanTween.alphaCanvas(statusUpDone,1,0.8f).setEase(LeanTweenType.easeInOutExpo);
		statusUpDone.gameObject.transform.localScale = Vector3.one * 0.8f;
		LeanTween.scale (statusUpDone.gameObject, Vector3.one, 0.8f).setEase(LeanTweenType.easeOutExpo);
		LeanTween.alphaCanvas(statusUpDone,0,0.8f).setDelay(0.8f).setEase(LeanTweenType.easeInExpo);
		LeanTween.scale (statusUpDone.gameObject, Vector3.one * 1.1f, 0.8f).setDelay(0.8f).setEase(LeanTweenType.easeInExpo);
		
		
		// The start color is read now, not when the 1.6s delay ends; the 0.4s change to the second
		// tint begins once the overlay has faded.
		LeanTween.value(homeBaseEffect.gameObject, homeBaseEffect.material.GetColor("_TintColor"),  new Color32(255,184,109,202), 0.4f).setDelay(1.6f)
			.setEase(LeanTweenType.easeInOutSine)
			.setOnUpdate( (Color val)=>{
				setMeshTintColor(val,homeBaseEffect);
		});
		
		
		
	}
	
	/// <summary>
	/// The setters recheck renderer, material and property on every tween update, so a renderer
	/// destroyed mid-tween is skipped instead of written.
	/// </summary>
	private void setWeaponMeshAddColor(Color addColor,MeshRenderer meshRenderer){
		if(meshRenderer != null && meshRenderer.material != null && meshRenderer.material.HasProperty("_AddColor")){
			meshRenderer.material.SetColor("_AddColor",addColor);
		}
	}
	
	private void setMeshAddColor(Color addColor,SkinnedMeshRenderer meshRenderer){
		if(meshRenderer != null && meshRenderer.material != null && meshRenderer.material.HasProperty("_AddColor")){
			meshRenderer.material.SetColor("_AddColor",addColor);
		}
	}
	
	private void setMeshTintColor(Color addColor,MeshRenderer meshRenderer){
		if(meshRenderer != null && meshRenderer.material != null && meshRenderer.material.HasProperty("_TintColor")){
			meshRenderer.material.SetColor("_TintColor",addColor);
		}
	}
	
	

	/// <summary>
	/// Chooses the timeline in OnEntryAnimation; StartUpgradeAnimation overwrites it on each run.
	/// </summary>
	public bool isLevelUp = true;
	/// <summary>
	/// Recomputed by each OnLevelUpShow from the label count and used for its delays and Invoke
	/// times.
	/// </summary>
	private float performanceDuration = 1.3f;//演出の持続時間
	private float minPerformanceDuration = 1.3f;
	
	public GameObject		charaModel;
	public List<MeshRenderer> weaponMeshList;
	public SkinnedMeshRenderer	charaMeshRenderer;
	public Animator			charaAnimator;
	public UICharacter		uiCharacter;
	/// <summary>
	/// Set only by Init(ICharacter); read by the voice handlers, Refresh and
	/// ShowCharaPassiveSkillInfo.
	/// </summary>
	private ICharacter		character;
	
		public UIImage[] limitBreakIcons;

		public UIButton evolveLockIcon;
		public UIButton limitOverLockIcon;
		private Action onFinishAnimation;


		


		/// <summary>
		/// Hides both status objects, which StartUpgradeAnimation turns back on for a run, and
		/// shows the localized name.
		/// </summary>
		public void Init(ICharacter character)
		{
			this.character = character;
			
			statusUpSuccess.gameObject.SetActive(false);
			statusUpDone.gameObject.SetActive(false);

			//キャラ名設定 
			charaName.text = MasterText.Localize(character.masterObject.name);

			Refresh();
		}

		public void Refresh()
		{
			SetRarity(character.masterObject.rarity);
			// Refresh passes 0, so every limit-break icon is hidden.
			SetLimitBreakCount(0);
		}
	
		void SetRarity(int rarity)
		{
			var size = rare.rectTransform.sizeDelta;
			// Width is 68 units per rarity point, e.g. rarity 3 gives 204.
			size.x = rarity * 68;
			rare.rectTransform.sizeDelta = size;
		}
	
		void SetLimitBreakCount(int count)
		{
			for (int i = 0; i < limitBreakIcons.Length; i++) {	
				// Icon i shows when i < count, so count 2 shows the first two icons.
				limitBreakIcons[i].gameObject.SetActive (i < count);
			}
		}

	
		private void ShowCharaPassiveSkillInfo()
		{
			var controller = UIManager.instance.AddView("modalWindowM", null) as ModalWindowMController;
			controller.gameObject.SetActive(true);
			controller.SetCharaSkillDetailMode(character, null);
		}



		public void StartUpgradeAnimation(UICharacter chara, bool isLevelUp, Action onFinish)
		{
			// Order matters: isLevelUp and the renderers must be set before OnEntryAnimation picks
			// and schedules a timeline, and the status objects must be active for their tweens to
			// be seen.
			this.isLevelUp = isLevelUp;
			InitializeAnimation(chara);
			onFinishAnimation = onFinish;

			statusUpSuccess.gameObject.SetActive(true);
			statusUpDone.gameObject.SetActive(true);
			OnEntryAnimation();
		}

}
}
