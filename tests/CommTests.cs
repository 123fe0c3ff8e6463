// Server communication: ServerAPI commands through CommunicationEngine to the game server stand-in and back.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.ServerAPI;
using LitJson;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Several commands go out in one Send. The test waits only for the last one's answer.
    /// </summary>
    public class CommRoundTripTests : CommTest
    {
        [Fact]
        public void MetaAllAndMaintenanceGet_GoPlainToServerURL_OthersGzipAndAesWithTheDeviceKey()
        {
            var maintenance = new MaintenanceGet();
            var meta = new MetaAll();
            var set = new PlayerNameSet();
            set.request.name = "Renamed";
            Send(maintenance, meta, set);

            Assert.True(RunUntil(() => set.response != null));
            Assert.Equal(Server.BaseUrl + "/game_client", meta.response.www);
            // ToDictionary throws on a repeated path, so this also checks that each command was
            // sent only once.
            var arrived = Server.Requests.ToDictionary(r => r.Path);
            Assert.Equal(1, arrived["maintenance/get"].PayloadType);
            Assert.Equal(1, arrived["meta/all"].PayloadType);
            Assert.Equal(0x31, arrived["player/name/set"].PayloadType);
            // The server could read it only with the key it shares with the platform SDK's device id.
            Assert.Equal("Renamed", (string)arrived["player/name/set"].Body["name"]);
        }
    }

    public class CommErrorTests : CommTest
    {
        [Fact]
        public void UnexpectedError_IsRetried_AndTheRetrysAnswerIsDelivered()
        {
            // Fails the next two tries of the path. The third try gets the real answer.
            Server.FailNext("player/name/set", (int)Error.INVALID_DATA, 2);
            var set = new PlayerNameSet();
            set.request.name = "Renamed";
            PlayerNameSet.Response delivered = null;
            set.onReceiveResponse = r => delivered = r;
            Send(set);

            Assert.True(RunUntil(() => delivered != null));
            Assert.Equal(Error.NONE, delivered.error);
            // The first try (count 0) plus two retries.
            Assert.Equal(new[] { 0, 1, 2 }, RetryCounts("player/name/set"));
            Assert.Equal("Renamed", (string)Server.Document["player"]["name"]);
        }

        [Fact]
        public void UnexpectedError_OnEveryTry_StopsAfterThreeTries_WithoutDelivering()
        {
            // Ten failures is more than the three tries, so every try fails.
            Server.FailNext("player/name/set", (int)Error.INVALID_DATA, 10);
            var set = new PlayerNameSet();
            set.request.name = "Renamed";
            var delivered = false;
            set.onReceiveResponse = r => delivered = true;
            var home = new HomeGet();
            Send(set, home);

            Assert.True(RunUntil(() => RetryCounts("player/name/set").Length == 3));
            RunUntil(() => false, 600); // ten seconds of frames: no further try
            Assert.Equal(new[] { 0, 1, 2 }, RetryCounts("player/name/set"));
            // The error of the last try stays on the command.
            Assert.Equal(Error.INVALID_DATA, set.error);
            Assert.False(delivered);
            // The failed command holds the queue until the player answers the error popup.
            Assert.DoesNotContain(Server.Requests, r => r.Path == "home/get");
        }

        [Fact]
        public void UnexpectedError_OnEveryTry_ThePopupsPassButton_LetsTheQueueGoOn()
        {
            // The error catalogue's entry for code 3004 (N00004): retry, or pass (close and go on).
            var catalogue = ScriptableObject.CreateInstance<ErrorData>();
            catalogue.errorList = new List<ErrorDetail> { new ErrorDetail { errorCode = "N00004", errorTitle = "Error", errorMessage = "{0}",
                errorButtons = new List<ErrorButton> { new ErrorButton { buttonAction = ButtonAction.Retry }, new ErrorButton { buttonAction = ButtonAction.Pass } } } };
            // ErrorPopup reads the catalogue from here. Dispose takes it away again.
            Resources.Place("Error/ErrorData", catalogue);
            PlacePopupPrefab();
            Server.FailNext("player/name/set", (int)Error.INVALID_DATA, 10);
            var set = new PlayerNameSet();
            set.request.name = "Renamed";
            var home = new HomeGet();
            Send(set, home);

            Assert.True(RunUntil(() => UIManager.instance.GetView("popup") != null));
            ((PopupController)UIManager.instance.GetView("popup")).popupWidget.cancelButton.button.onUpAction();

            // Pressing cancel must let home/get go out without a fourth try of the failed command.
            Assert.True(RunUntil(() => Requested("home/get")));
            Assert.Equal(new[] { 0, 1, 2 }, RetryCounts("player/name/set"));
        }

        [Fact]
        public void ExpectedError_GoesToTheCaller_WithoutRetry()
        {
            // APP_VERSION_INVALID is passed back to the caller as it is.
            Server.FailNext("meta/all", (int)Error.APP_VERSION_INVALID);
            var meta = new MetaAll();
            MetaAll.Response delivered = null;
            meta.onReceiveResponse = r => delivered = r;
            Send(meta);

            Assert.True(RunUntil(() => delivered != null));
            Assert.Equal(Error.APP_VERSION_INVALID, delivered.error);
            // Only one request arrived, so no retry was made.
            Assert.Single(Server.Requests);
        }

        [Fact]
        public void UnderMaintenance_ShowsTheServersMessage_ClearsTheResponse_AndDoesNotRetry()
        {
            Server.Maintenance = true;
            Server.MaintenanceMessage = "Back at noon.";
            PlacePopupPrefab();
            var maintenance = new MaintenanceGet();
            var delivered = false;
            maintenance.onReceiveResponse = r => delivered = true;
            var home = new HomeGet();
            Send(maintenance, home);

            Assert.True(RunUntil(() => UIManager.instance.GetView("popup") != null));
            Assert.Equal("Back at noon.", ((PopupController)UIManager.instance.GetView("popup")).message);
            // Cleared, so a caller waiting for the response (InitializeGamelib) waits for the restart.
            Assert.Null(maintenance.response);
            Assert.Equal(Error.NO_RESPONSE, maintenance.error);
            Assert.False(delivered);
            // The queue goes on: the next command is sent.
            Assert.True(RunUntil(() => Requested("home/get")));
            // Maintenance is never retried.
            Assert.Single(Server.Requests, r => r.Path == "maintenance/get");
        }

        /// <summary>The popup prefab is editor-made art the tree doesn't hold: built here as the editor lays it out.</summary>
        static void PlacePopupPrefab()
        {
            new GameObject("UIContainer");
            var prefab = new GameObject("popup");
            // Inactive, as a prefab asset is not in the scene.
            prefab.SetActive(false);
            prefab.AddComponent<Canvas>();
            var widget = prefab.AddComponent<PopupWidget>();
            widget.popup_text = Child<UIText>(prefab, "popup_text");
            widget.okButton = Child<CommonButtonWidget>(prefab, "popup_ok");
            widget.cancelButton = Child<CommonButtonWidget>(prefab, "popup_cancel");
            widget.genericButton = Child<CommonButtonWidget>(prefab, "popup_generic");
            widget.debugButton = Child<CommonButtonWidget>(prefab, "popup_debug");
            // Each button gets the parts PopupWidget fills in: the button, its label and its
            // background.
            foreach (var button in new[] { widget.okButton, widget.cancelButton, widget.genericButton, widget.debugButton })
            {
                button.button = button.gameObject.AddComponent<UIButton>();
                button.buttonLabel = Child<UIText>(button.gameObject, "label");
                button.buttonBackground = Child<UIImage>(button.gameObject, "background");
            }
            var controller = prefab.AddComponent<PopupController>();
            controller.popupWidget = widget;
            controller.title = Child<UIText>(prefab, "title");
            Resources.Place("Prefabs/UI/popup", prefab);
        }

        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child.AddComponent<T>();
        }

        /// <summary>
        /// Clears what PlacePopupPrefab and the catalogue placed, so the next test starts without
        /// them.
        /// </summary>
        public override void Dispose()
        {
            Resources.Place("Prefabs/UI/popup", null);
            Resources.Place("Error/ErrorData", null);
            // The catalogue is cached on first use: forget it, as a fresh start does.
            foreach (var name in new[] { "errorData", "errorDataDict" })
                typeof(ErrorPopup).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // The popup lives under the UIManager, so dropping the instance also drops any popup
            // still open.
            UIManager.DestroyInstance();
            base.Dispose();
        }
    }
}
