/*
 * Runs the guild screen. ExecuteInAdvance starts the guild-detail and guild-battle requests and
 * prepares the 3D home before the scene is entered. OnBeforeEnter loads assets, builds the 3D home
 * and the shop, profile, ranking and home views, and waits on the completion flags that those
 * request callbacks set. It then captures the home render for backgrounds and derives the camera
 * orbit. The home view's callbacks open the shop, the ranking, other guilds' profiles and player
 * profiles, and each one pushes a back-button callback that restores what it hid. OnUpdate polls
 * guild chat once guildChatReady is set and orbits the camera; OnExit, OnAfterExit and Destroy
 * tear down the chat, the 3D cache and the static guild-info handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Ville;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco {

public class GuildScene : BaseScene<GuildScene.State> {

	public enum State {
		Initializing,
		WaitForAuthentication,
	}

	/// <summary>
	/// Chooses the path in OnVisitGuild: ApprovalPending and Recommend share one path, Search
	/// reopens the search modal on back, and Ranking shows the profile over the ranking view with a
	/// captured background.
	/// </summary>
	public enum VisitType
	{
		ApprovalPending,
		Recommend,
		Search,
		Ranking,
	}

	/// <summary>
	/// Radians per second added to theta in UpdateCamera; at 0.05 a full turn of 2π takes about 126
	/// seconds.
	/// </summary>
	const float ANGLE = 0.05f;

	GuildHomeController guildHomeController;
	GuildProfileController guildProfileController;
	GuildRankingController guildRankingController;
	GuildShopController guildShopController;
	CanvasGroup guildHomeCanvasGroup;
	CanvasGroup guildRankingCanvasGroup;
	/// <summary>
	/// Gates chat polling in OnUpdate; set as the last step of OnBeforeEnter and cleared in OnExit.
	/// </summary>
	bool guildChatReady;
	/// <summary>
	/// Set when a visited guild's info arrives; the fade-in callback reads it, so characters stay
	/// hidden until onFinishGet shows them if the data comes late.
	/// </summary>
	bool guildProfileReady;

	/// <summary>
	/// Seconds accumulated since the last chat update.
	/// </summary>
	float time;
	/// <summary>
	/// Orbit centre and look-at target; LookAt receives it as (x, y, 0), so it matches the xz orbit
	/// centre only while it is zero.
	/// </summary>
	Vector2 FOCUS = Vector2.zero;
	float dist;
	float theta;

	Camera refCamera;
	Camera cameraUI;
	/// <summary>
	/// Fetched lazily from GuildHome3DManager and cached; while the fetch returns null it is
	/// retried on every access.
	/// </summary>
	public Camera camera {
		get {
			if(refCamera == null) {
				refCamera = Singleton<GuildHome3DManager>.Instance.GetCamera();
			}
			return refCamera;
		}
	}

	protected GuildScene() : base(SceneType.Guild) {
		// Cleared so no handler left from an earlier instance runs before OnBeforeEnter assigns a
		// new one.
		UIGuildUtility.onChangeGuildInfo = null;
}

	public static GuildScene Create() {
		return new GuildScene();
	}

	/// <summary>
	/// Resets the flags that OnBeforeEnter polls, then issues two requests whose callbacks set
	/// them; the error arguments are ignored, so the flags are set on failure too.
	/// </summary>
	public override void ExecuteInAdvance() {
		isFinishGuildDetail = false;
		isGuildMember   = false;
		requestList     = null;

		GameDataManager.Instance.player.GetPlayerGuildDetail(NoranecoMain.Instance.UserId, (error, guild) => {
			isGuildMember = GameDataManager.Instance.player.IsMemberOfGuild();
			Singleton<GuildChatManager>.Instance.SetMemberOfGuildFlag(isGuildMember);
			Singleton<GuildChatManager>.Instance.Create(isGuildMember);
			playerGuild = guild;

			// Owners fetch requests sent to their guild, and that list is discarded; non-members
			// fetch their own outgoing requests, kept in requestList for the home view; members
			// finish at once.
			if(GameDataManager.Instance.player.IsOwnerOfGuild()) {
				Singleton<GuildDataManager>.Instance.GetJoinRequestListTo(false, (e, list) => {
					isFinishGuildDetail = true;
				});

			} else if(!isGuildMember) {
				Singleton<GuildDataManager>.Instance.GetJoinRequestListFrom(false, (e, list) => {
					isFinishGuildDetail = true;
					requestList = list;
				});
			} else {
				isFinishGuildDetail = true;
			}
		});

		isFinishGuildBattle = false;
		GameDataManager.Instance.player.GetGuildBattleInfo((error, guildBattle) => {
			isFinishGuildBattle = true;
		});

		GuildHome3DManager guildHome3dManager = Singleton<GuildHome3DManager>.Instance;
		// Init runs only without a cache; OnBeforeEnter sets the cache after the first full load.
		if(!guildHome3dManager.IsExistCache()) {
			guildHome3dManager.Init();
		}
	}

	public override IEnumerator OnBeforeEnter()
	{
		// ホーム画面は非表示
		Singleton<Home3DManager>.Instance.Show(false);
		// UI events stay paused until OnEnter sets this back to true.
		SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = false;

		GuildHome3DManager guildHome3dManager = Singleton<GuildHome3DManager>.Instance;
		yield return base.OnBeforeEnter();

		UIUtility.LoadSceneBGM(SceneType.Guild);

		// アセットロード（共通系）
		string[] requiredAssets = AssetLoader.noBattleAssetBundles;
		AssetLoader.LoadAssets(requiredAssets, AssetLoader.AssetType.NoBattle, false);

		// Only on an uncached entry: wait for assets, load the 3D scene, wait frames so the
		// background is drawn, then cache it so later entries skip this block.
		if(!guildHome3dManager.IsExistCache()) {
			// アセットの取得待ち
			while(!AssetLoader.allAssetsReady) yield return null;
			// ロード開始
			guildHome3dManager.Load();
			// シーンロード待ち
			while(!guildHome3dManager.IsFinishLoadingScene()) yield return null;

			// 背景を利用して撮影するので、背景が描画された後に待たないといけない
			yield return new WaitForEndOfFrame();
			yield return null;
			yield return null;

			guildHome3dManager.SetCache();
			guildHome3dManager.SetupMarker();
		}
		guildHome3dManager.ResetCharacters();

		guildHome3dManager.Show(true);

		TemporaryBackgroundController background = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
		background.gameObject.SetActive(false);

		// ショップ
		guildShopController = (GuildShopController)Jalsato.Service.Common.UIManager.instance.AddView("guildShop");
		guildShopController.Hide();

		guildProfileController = (GuildProfileController)Jalsato.Service.Common.UIManager.instance.AddView("guildProfile");
		guildProfileController.Hide();

		guildRankingController = (GuildRankingController)Jalsato.Service.Common.UIManager.instance.AddView("guildRanking");
		guildRankingCanvasGroup = guildRankingController.GetComponent<CanvasGroup>();
		guildRankingController.Hide();

		while(!isFinishGuildDetail) yield return null;
		guildHome3dManager.SetupCharacters(playerGuild);

		// ギルドバトル情報取得待ち
		while(!isFinishGuildBattle) yield return null;

		guildHomeController = (GuildHomeController)Jalsato.Service.Common.UIManager.instance.AddView("guildHome");
		guildHomeCanvasGroup = guildHomeController.GetComponent<CanvasGroup>();
		// Navigation is driven from the home view through these callbacks.
		guildHomeController.Init(isGuildMember, requestList, OnOpenRanking, OnOpenPlayerProfile, OnVisitGuild, OnShop);
		guildHomeController.onUpdateGuildMember = CheckGuildMember;

		CommonFrameController commonFrame = Jalsato.Service.Common.UIManager.instance.GetView("commonFrame") as CommonFrameController;
		SetCommonFrame(null);
		if(commonFrame != null) {
			commonFrame.SetGuildMode();
		}

		// Back from the home view leaves for the home scene.
		UIUtility.PushBackButtonCallback(() => {
			// ホームシーンへ
			SceneChangeUtility.ChangeHomeScene (true, HomeScene.InitState.Initialize);
		});

		// Characters are hidden for a frame while the home is captured, then redrawn; the capture
		// becomes the temporary background here and when visiting from the ranking.
		guildHome3dManager.SetStandingPose();
		yield return null;
		guildHome3dManager.ShowCharacters(false);
		yield return null;
		guildHome3dManager.Capture();

		// 立ち絵を描き直す
		yield return null;
		guildHome3dManager.ShowCharacters(true);
		background.SetBackground(guildHome3dManager.GetCaptureHome());

		yield return SingletonMonoBehaviour<UIEventManager>.Instance.Preload();

		// dist and theta are taken from the camera's x and z, the plane UpdateCamera orbits on.
		// With FOCUS at zero, dist is the distance from the origin on that plane.
		Camera cam = camera;
		if(cam != null) {
			Vector2 cameraPos = new Vector2(cam.transform.position.x, cam.transform.position.z);
			dist = Vector2.Distance(FOCUS, cameraPos);
			theta = Mathf.Atan2(cameraPos.y, cameraPos.x);
		}

		// A zero step places the camera on the orbit without advancing theta.
		UpdateCamera(0f);
		currentView = guildHomeController;

		UIGuildUtility.onChangeGuildInfo = guildHomeController.ShowGuildHomeTop;

		guildChatReady = true;
	}

	/// <summary>
	/// The shop is shown over the home canvas group with chat hidden; back fades it out and shows
	/// chat again only for members.
	/// </summary>
	void OnShop() {
		guildShopController.Show(guildHomeCanvasGroup);

		Singleton<GuildChatManager>.Instance.Show(false);

		guildShopController.FadeIn(() => {
		});

		UIUtility.PushBackButtonCallback(() => {
			guildShopController.FadeOut(() => {
				Singleton<GuildChatManager>.Instance.Show(isGuildMember);
			});
		});
	}

	void OnVisitGuild(Guild guild, VisitType visitType)
	{
		// Set before dispatch so OnCloseDetail re-enables the profile view rather than the home
		// view.
		currentView = guildProfileController;

		switch (visitType)
		{
			case VisitType.Recommend:
			case VisitType.ApprovalPending:
				OnVisitRecommendGuild(guild);
				break;
			case VisitType.Search:
				OnVisitSearchGuild(guild);
 				break;
			case VisitType.Ranking:
				OnVisitRankingGuild(guild);
				break;
		}
	}

	void OnVisitRecommendGuild(Guild guild)
	{
		guildProfileReady = false;
		// Assigning replaces the previous visit's handler; the ready flag is reset first so a
		// stale value can't show characters.
		guildProfileController.guildJoin.infoWidget.onFinishGet = (g) => {
			Singleton<GuildHome3DManager>.Instance.SetupCharacters(g);
			Singleton<GuildHome3DManager>.Instance.ShowCharacters(true);
			guildProfileController.guildJoin.ShowPlate();
			guildProfileReady = true;
		};

		Singleton<GuildChatManager>.Instance.Show(false);

		guildProfileController.Show(guildHomeCanvasGroup, guild, OnOpenPlayerProfile);
		guildProfileController.guildJoin.memberPlatesWidget.Clear();
		guildProfileController.FadeIn(()=> {
			Singleton<GuildHome3DManager>.Instance.ShowCharacters(guildProfileReady);
		});

		// Back returns to the home view and puts the player's own guild characters back.
		UIUtility.PushBackButtonCallback(() => {
			guildProfileController.FadeOut(() => {
				currentView = guildHomeController;
				Singleton<GuildChatManager>.Instance.Show(isGuildMember);
				Singleton<GuildHome3DManager>.Instance.SetupCharacters(GameDataManager.Instance.player.guild);
				Singleton<GuildHome3DManager>.Instance.ShowCharacters(true);
			});
		});
	}

	/// <summary>
	/// Same steps as the recommend path, except back reopens the search modal wired to
	/// OnVisitGuild.
	/// </summary>
	void OnVisitSearchGuild(Guild guild)
	{
		guildProfileReady = false;
		guildProfileController.guildJoin.infoWidget.onFinishGet = (g) => {
			Singleton<GuildHome3DManager>.Instance.SetupCharacters(g);
			Singleton<GuildHome3DManager>.Instance.ShowCharacters(true);
			guildProfileController.guildJoin.ShowPlate();
			guildProfileReady = true;
		};

		Singleton<GuildChatManager>.Instance.Show(false);

		guildProfileController.Show(guildHomeCanvasGroup, guild, OnOpenPlayerProfile);
		guildProfileController.guildJoin.memberPlatesWidget.Clear();
		guildProfileController.FadeIn(()=> {
			Singleton<GuildHome3DManager>.Instance.ShowCharacters(guildProfileReady);
		});

		UIUtility.PushBackButtonCallback(() => {
			guildProfileController.FadeOut(() => {
				Singleton<GuildChatManager>.Instance.Show(isGuildMember);
				currentView = guildHomeController;
				Singleton<GuildHome3DManager>.Instance.SetupCharacters(GameDataManager.Instance.player.guild);
				Singleton<GuildHome3DManager>.Instance.ShowCharacters(true);

				ModalWindowLController modalWindowL = (ModalWindowLController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowL");
				modalWindowL.SetGuildSearchMode(OnVisitGuild);
			});
		});
	}

	void OnVisitRankingGuild(Guild guild)
	{
		// ランキングから行く場合、遷移後の背景にランキング画面のキャプチャを表示する
		guildProfileReady = false;
		guildProfileController.guildJoin.infoWidget.onFinishGet = (g) => {
			Singleton<GuildHome3DManager>.Instance.SetupCharacters(g);
			Singleton<GuildHome3DManager>.Instance.ShowCharacters(true);
			guildProfileController.guildJoin.ShowPlate();
			guildProfileReady = true;
		};

		// The ranking canvas group is passed here instead of the home one.
		guildProfileController.Show(guildRankingCanvasGroup, guild, OnOpenPlayerProfile);
		guildProfileController.guildJoin.memberPlatesWidget.Clear();
		Singleton<GuildChatManager>.Instance.Show(false);

		TemporaryBackgroundController bg = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
		// The captured home image covers the transition and is hidden with the HideStart
		// animation, then deactivated once fade-in ends.
		bg.SetBackground(Singleton<GuildHome3DManager>.Instance.GetCaptureHome());
		bg.animator.Play("HideStart");

		guildProfileController.FadeIn(() => {
			bg.gameObject.SetActive(false);
			Singleton<GuildHome3DManager>.Instance.ShowCharacters(guildProfileReady);
		});
		UIUtility.PushBackButtonCallback(() => {
			// Back fetches the background again, reactivates it and plays ShowStart while the
			// profile fades out.
			bg = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
			bg.SetBackground(Singleton<GuildHome3DManager>.Instance.GetCaptureHome());
			bg.gameObject.SetActive(true);
			bg.animator.Play("ShowStart");

			guildProfileController.FadeOut(() => {
				currentView = guildHomeController;
				Singleton<GuildHome3DManager>.Instance.SetupCharacters(GameDataManager.Instance.player.guild);
				Singleton<GuildHome3DManager>.Instance.ShowCharacters(true);
				Singleton<GuildChatManager>.Instance.Show(isGuildMember);
				if(isGuildMember) {
					guildHomeController.guildJoin.ShowPlate();
				}
			});
		});
	}

	void OnOpenRanking()
	{
		GuildRankingController.RankingType rank = GuildRankingController.RankingType.All;
		// Members open on their own guild's ranking, others on all guilds, both for the latest
		// period.
		if(isGuildMember) {
			rank = GuildRankingController.RankingType.Mine;
		}
		guildRankingController.Init(rank, GuildRankingController.RankingPeriod.Latest, null, OnVisitGuild);

		Singleton<GuildChatManager>.Instance.Show(false);
		// Characters are hidden while the ranking is shown and reshown on back.
		Singleton<GuildHome3DManager>.Instance.ShowCharacters(false);
		guildRankingController.FadeIn(guildHomeCanvasGroup, null);

		UIUtility.PushBackButtonCallback(() => {
			guildRankingController.FadeOut(guildHomeCanvasGroup, () => {
				Singleton<GuildChatManager>.Instance.Show(isGuildMember);
				Singleton<GuildHome3DManager>.Instance.ShowCharacters(true);
			});
		});
	}

	void OnOpenPlayerProfile(string guildName, Guild.Member member, System.Action onReqFriend)
	{
		ModalWindowMController modalWindowM = (ModalWindowMController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowM");
		// The change callback passed here does nothing.
		modalWindowM.SetProfileMode(member.playerId, member.name, guildName, (int)member.friendStatus, member.comment, member.rank, member.lastAccessedAt,
			1, member.GetMasterObject(), 1, member.GetMasterWeapon(),
			onReqFriend,
			delegate(bool changed) {
			},
			false);
		modalWindowM.GetComponent<Canvas>().sortingOrder = 9013;
	}

	void GoHome() {
		SceneChangeUtility.ChangeHomeScene (true, HomeScene.InitState.Initialize);
	}

	public override IEnumerator OnEnter() {
		UIUtility.PlaySceneBGM(SceneType.Guild);

		// Resumes the UI events paused at the start of OnBeforeEnter.
		SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = true;

		yield break;
	}

	public override IEnumerator OnExit ()
	{
		Singleton<GuildDataManager>.Instance.Clear();

		// On small-memory devices the 3D home and character cache are dropped, so the next entry
		// reruns Init and the full load; otherwise they stay cached and are only hidden.
		if(ClientCapability.IsMemorySizeSmall()) {
			Singleton<GuildHome3DManager>.Instance.Unload();
			SingletonMonoBehaviour<UICharacterCache>.Instance.DestroyAll();
		} else {
			Singleton<GuildHome3DManager>.Instance.OnExit();
			Singleton<GuildHome3DManager>.Instance.Show(false);
		}

		// Chat is stopped here and destroyed in OnAfterExit; clearing the flag stops OnUpdate
		// polling.
		Singleton<GuildChatManager>.Instance.Stop();
		guildChatReady = false;

		yield break;
	}

	public override IEnumerator OnAfterExit ()
	{
		Singleton<GuildChatManager>.Instance.Destroy();

		yield break;
	}

	public override void Destroy() {
		// シーンを抜けるときに消しとかないと、
		// このDestroy()が呼ばれていない何かのViewに飛んできたら
		// 更新対象がnullになってエラー
		base.Destroy();
		UIGuildUtility.onChangeGuildInfo = null;
	}

	public override void OnUpdate() {
		float t = Time.deltaTime;
		time += t;

		// time keeps growing while chat isn't ready, so the first poll can come on the first frame
		// after the flag is set; each poll resets time to zero.
		if (this.guildChatReady && time > Singleton<GuildChatManager>.Instance.interval) {
			Singleton<GuildChatManager>.Instance.Update();
			time = 0f;
		}

		UpdateCamera(t);
	}

	void UpdateCamera(float t) {
		if(this.camera == null) {
			Debug.LogError("camera is null");
			return;
		}

		theta += ANGLE * t;
		// Wrapping keeps theta within one turn so the angle never grows without bound.
		if(theta > Mathf.PI * 2) {
			theta -= Mathf.PI * 2;
		}

		// Example: dist 5 and theta 0 place the camera at (5, y, 0); the height is kept from the
		// camera's current y.
		float camX = dist * Mathf.Cos(theta);
		float camZ = dist * Mathf.Sin(theta);
		float camY = this.camera.transform.position.y;
		this.camera.transform.localPosition = new Vector3(camX, camY, camZ);
		this.camera.transform.LookAt(FOCUS);
	}

	/// <summary>
	/// Waits until the scene's sound and guild UI bundles are ready.
	/// </summary>
	protected override IEnumerator PreloadAssets() {

		// アセットロード
		string[] requiredAssets = new string[] {
			"sounds/se/home.unity3d",
			"ui/uiimage/guild.unity3d"
		};
		AssetLoader.LoadAssets(requiredAssets, AssetLoader.AssetType.NoBattle, false);

		// アセットの取得待ち
		while(!AssetLoader.allAssetsReady) yield return null;
	}

	/// <summary>
	/// Hides the modal, the current view, the 3D home and chat, and sets up cameraUI for the
	/// detail; OnCloseDetail reverses this.
	/// </summary>
	public override void OnOpenDetail() {
		var modal = (ModalWindowLController)Jalsato.Service.Common.UIManager.instance.GetView("modalWindowL");
		if(modal != null) {
			modal.Hide();
		}

		UIUtility.SetupCharaDetailCamera(ref cameraUI);
		if(currentView != null) {
			currentView.gameObject.SetActive(false);
		}
		Singleton<GuildHome3DManager>.Instance.Show(false);
		Singleton<GuildChatManager>.Instance.Show(false);
	}

	public override void OnCloseDetail() {
		var modal = (ModalWindowLController)Jalsato.Service.Common.UIManager.instance.GetView("modalWindowL");
		if(modal != null) {
			modal.Show();
		}

		if(currentView != null) {
			currentView.gameObject.SetActive(true);
		}
		// cameraUI stays null until a detail has been opened.
		if(cameraUI != null) {
			cameraUI.gameObject.SetActive(false);
		}

		Singleton<GuildHome3DManager>.Instance.Show(true);
		// Chat comes back only where it was shown: the home view of a guild member.
		Singleton<GuildChatManager>.Instance.Show(isGuildMember && currentView == guildHomeController);
	}
	/// <summary>
	/// The main view shown now, the home or the profile view, toggled by the detail handlers.
	/// </summary>
	NoranecoViewController currentView;

	bool isFinishGuildDetail;
	bool isGuildMember;
	Guild playerGuild;
	/// <summary>
	/// Filled only for non-members.
	/// </summary>
	IList<GuildJoinRequest> requestList;

	bool isFinishGuildBattle;

	/// <summary>
	/// Called by the home view when membership changes; later chat visibility uses the new value.
	/// </summary>
	void CheckGuildMember() {
		this.isGuildMember = GameDataManager.Instance.player.IsMemberOfGuild();
	}
}

}
