/*
 * Fills a player profile window and decides which actions it offers. Init stores the target's id,
 * name and callbacks, writes the profile texts and sets up the copy-id button. It then branches:
 * the current user's own profile gets name and comment edit buttons, while any other player gets a
 * friend status and possibly a friend request button. Edits reload the text from the player data
 * and set changed. A successful friend request switches the view to the requesting state and opens
 * a notice whose OK runs the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Noraneco = Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
public partial class ModalWindowMProfileWidget : Widget
{
    public UIImage bg;
    public CommonButtonWidget playerCommentChange;
    public UIText playerCommentValue;
    public UIText playerCommentLabel;
    public RectTransform playerComment;
    public UIImage line3;
    public CommonButtonWidget copyId;
    public UIText playerIdValue;
    public UIText playerIdLabel;
    public RectTransform playerId;
    public UIImage line2;
    public UIText guildValue;
    public UIText guildLabel;
    public RectTransform guild;
    public UIImage line1;
    public UIText lastLoginValue;
    public UIText lastLoginLabel;
    public RectTransform lastLogin;
    public CommonButtonWidget friendApply;
    public UIText friendLabel;
    public UIImage friendMark;
    public CommonButtonWidget playerNameChange;
    public UIText playerName;
    public UIText playerRankNum;
    public UIText playerRankLabel;
    public UIImage charaThumb;
    public UIImage rare;
    public UIProfileCharacter profileCharacter;

    public void OnEntryAnimation()
    {
        GetComponent<Animator>().Play("ShowStart");
    }

    public void OnExitAnimation()
    {
        GetComponent<Animator>().Play("HideStart");
    }

    /// <summary>
    /// Saved by Init for the friend request flow started later from the button.
    /// </summary>
    private int userId;
    private string userName;
    /// <summary>
    /// Runs when the OK button of the request-sent notice is released.
    /// </summary>
    private System.Action onReqFriend;

    /// <summary>
    /// When true, the request button stays hidden even for a player with no friend relation.
    /// </summary>
    private bool friendMenu;

    /// <summary>
    /// Reset to false by each Init and set true after a name or comment change, so the owner can
    /// tell whether the profile was edited.
    /// </summary>
    public bool changed { get; private set; }

    public void Init(int userId, string userName, string guildName, int friendStatus, string introduction, int rank,
        int lastaccessAt, int charaLevel, Noraneco.Master.Object.Element masterObject,
        int weaponLevel, Noraneco.Master.Weapon.Element masterWeapon, System.Action onReqFriend, bool friendMenu)
    {
        changed = false;

        this.friendMenu = friendMenu;
        this.onReqFriend = onReqFriend;
        this.userId = userId;
        this.userName = userName;

        playerRankNum.text = rank.ToString();
        playerName.text = userName;
        playerCommentValue.text = introduction;
        // Formats the time since the last access, measured against the server clock.
        lastLoginValue.text = UIUtility.GetLast(ServerTime.now, lastaccessAt);

        playerIdValue.text = userId.ToString();
        guildValue.text = guildName;

        InitMainCharacter(0, charaLevel, masterObject, weaponLevel, masterWeapon);

        // Copies the id to the clipboard, then opens a small message window with a single OK
        // button to confirm the copy.
        copyId.button.onUpAction = () =>
        {
            UniClipboard.SetText(userId.ToString());
            var window = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", null);
            window.SetMessageOKMode(
                Noraneco.Master.MasterText.Localize("modal_title_profile_copy_player_id"),
                Noraneco.Master.MasterText.Localize("profile_desc_0001"),
                Noraneco.Master.MasterText.Localize("button_label_0001"),
                CommonButtonWidget.CommonButtonType.Normal,
                null,
                null,
                null);
        };

        // The user's own profile is recognized by comparing against the user id held by
        // NoranecoMain.
        if(userId == NoranecoMain.Instance.UserId)
        {
            InitForPlayer();
        }
        else
        {
            InitForOther(friendStatus);
        }
    }

    private void InitForPlayer()
    {
        playerNameChange.gameObject.SetActive(true);
        playerCommentChange.gameObject.SetActive(true);
        friendMark.gameObject.SetActive(false);
        friendApply.gameObject.SetActive(false);

        // The lambdas read player.name and player.comment only when a button is pressed, so each
        // dialog starts from the current values.
        var player = GameDataManager.Instance.player;

        playerNameChange.button.onUpAction = () =>
        {
            // ChangeName is the dialog's callback; it reloads the displayed name from the player
            // data.
            var window = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", "mws2");
            window.ChangePlayerNameMode(player.name, ChangeName);
        };

        playerCommentChange.button.onUpAction = () =>
        {
            var window = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", null);
            window.SetPlayerCommentMode(player.comment, ChangeComment);
        };
    }

    private void ChangeName()
    {
        playerName.text = GameDataManager.Instance.player.name;
        changed = true;
    }

    private void ChangeComment()
    {
        playerCommentValue.text = GameDataManager.Instance.player.comment;
        changed = true;
    }

    private void InitForOther(int friendStatus)
    {
        playerNameChange.gameObject.SetActive(false);
        playerCommentChange.gameObject.SetActive(false);
        // The request button appears only for a player with no friend relation and outside the
        // friend menu. The mark appears for any status other than none.
        friendApply.gameObject.SetActive(friendStatus == (int)FriendStatus.None && !friendMenu);
        friendMark.gameObject.SetActive(friendStatus != (int)FriendStatus.None);
        friendLabel.text = UIGuildUtility.GetFriendStatusString(friendStatus);

        friendApply.button.onUpAction = () => OpenRequestFriend(userId, userName);
    }

    public void InitMainCharacter(int index, int charaLevel, Noraneco.Master.Object.Element masterObject,
        int weaponLevel, Noraneco.Master.Weapon.Element masterWeapon)
    {
        profileCharacter.Init(charaLevel, masterObject, weaponLevel, masterWeapon, false);
    }

    private void OpenRequestFriend(int playerId, string name)
    {
        var modalWindow = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", "friendRequest");
        // The first button confirms and sends the request; the second, cancel, does nothing.
        modalWindow.SetMessageYesNoMode(
            Noraneco.Master.MasterText.Localize("friend_desc_0003"),
            string.Format(Noraneco.Master.MasterText.Localize("friend_desc_0019"), name),
            string.Empty,
            () => FriendManager.Instance.RequestBecomeFriendByPlayerId(
                playerId,
                name,
                (error) =>
                {
                    // Only a successful result updates the view; for any other code this callback
                    // shows nothing.
                    if(error == Noraneco.GameData.ErrorCode.Ok)
                    {
                        // Swaps the button for the mark and shows the requesting status without
                        // reloading the profile.
                        friendApply.gameObject.SetActive(false);
                        friendMark.gameObject.SetActive(true);
                        friendLabel.text = UIGuildUtility.GetFriendStatusString((int)FriendStatus.Requesting);
                        var window = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", "friendRequest");
                        window.SetMessageOKMode(
                            Noraneco.Master.MasterText.Localize("friend_desc_0003"),
                            string.Format(Noraneco.Master.MasterText.Localize("friend_desc_0011"), name),
                            Noraneco.Master.MasterText.Localize("button_label_0001"),
                            CommonButtonWidget.CommonButtonType.Normal,
                            onReqFriend,
                            null,
                            null);
                    }
                },
                null),
            () => {}); // cancel
    }
}
}
