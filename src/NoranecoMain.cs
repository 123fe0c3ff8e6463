using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.ServerAPI;
using Jalsato.Ville;

/// <summary>
/// The game's entry point on scene 0: opens the first scene and runs the per-frame work that
/// GameMain leaves to it.
/// </summary>
public class NoranecoMain : GameMain
{
    public static NoranecoMain Instance { get; private set; }

    /// <summary>
    /// Off during a battle. While on, the server clock is synced again when the app comes back
    /// from the background.
    /// </summary>
    public bool IsTimeSync { get; set; }

    private void Awake()
    {
        Instance = this;
        IsTimeSync = true;
    }

    protected override void OnStart()
    {
        // 30 a second: the rate that the battle's frame counts and the viewer's frame rate assume.
        ClientCapability.Init(30);
        // Error 1012: the server holds a newer master, which the restarted start-up loads.
        CommunicationEngine.GetInstance().onDataMismatch += (expected, actual) => Restart(false);
        NoranecoSoundEngine.GetInstance().Init(true);
        // The opening performance is the first launch's title; it leads into the basic tutorial.
        if (Singleton<TutorialManager>.Instance.GetBasicTutorialDone())
        {
            SceneChangeUtility.ChangeTitleScene();
        }
        else
        {
            SceneChangeUtility.ChangeExPerformanceScene();
        }
    }

    protected override void OnUpdate()
    {
        EscapeKeyHandler.Update();
    }

    protected override void OnPause()
    {
        LocalPushNotification.GoToBackground();
    }

    protected override void OnResume()
    {
        // Before meta/all there is no server to ask.
        if (!IsTimeSync || CommunicationEngine.APIRoot == null)
        {
            return;
        }
        var command = new GetServerTime();
        command.onReceiveResponse = response => ServerTime.SetTime(response.serverTime);
        CommunicationEngine.GetInstance().AddCommand(command);
    }

    protected override void OnRestart()
    {
        MapCamera.Restart();
        MasterManager.Restart();
        UIManager.instance.OnRestart();
    }
}
