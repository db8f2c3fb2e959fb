/*
 * Drives one lobby list entry built with uGUI and TextMeshPro. Its themes come from a shared
 * LobbyButtonSettings asset instead of a per-button array. Assigning gameItem sets the labels and
 * indicators and picks a LobbyButtonMode from the item's state flags, using the same rules as
 * LobbyButton. ApplyTheme pushes that mode's sprites, caption, gradient, outline and badge colors
 * onto the child components. Update reapplies the theme whenever the public mode field and the
 * applied theme disagree. OnClick routes the item to the screen, or starts an ordinary game
 * directly through UnityGameStateInitializer.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using com.belvaro;

[Serializable]
public class LobbyButtonThemeUI
{
    /// <summary>
    /// ApplyMode matches themes on this field. Only the first theme with a given mode is reachable.
    /// </summary>
    public LobbyButtonMode mode;
    public Sprite bkgSprite;
    /// <summary>
    /// Written to bottomLabel on every theme change, so each mode carries its own caption.
    /// </summary>
    public string labelText;
    /// <summary>
    /// Optional. When it is null, ApplyTheme turns the vertex gradient off so the label falls back
    /// to its plain color.
    /// </summary>
    public TMP_ColorGradient labelGradient;
    public Color labelOutline;
    public Sprite frameSprite;
    public Sprite frameSpriteHover;
    public Sprite leftBadgeSprite;
    public Sprite rightBadgeSprite;
    /// <summary>
    /// When true, both badge number labels are disabled, although the gameItem setter still writes
    /// their text.
    /// </summary>
    public bool hideAuthority;
    public Color authorityColorLeft;
    public Color authorityOutlineColorLeft;
    public Color authorityColorRight;
    public Color authorityOutlineColorRight;
}

/// <summary>
/// Lets theme lists be authored as assets from the Create menu and shared by many buttons through
/// settingsPrefab.
/// </summary>
[CreateAssetMenu(menuName = "Lobby Button Settings")]
public class LobbyButtonSettings : ScriptableObject
{
    /// <summary>
    /// This array is searched in order by ApplyMode.
    /// </summary>
    public LobbyButtonThemeUI[] themes;
}

public class LobbyButtonUI : MonoBehaviour
{
    /// <summary>
    /// Must be assigned, because ApplyMode reads its themes array directly.
    /// </summary>
    public LobbyButtonSettings settingsPrefab;
    /// <summary>
    /// Holds the last theme applied. While it is null, Update retries ApplyMode on every frame.
    /// </summary>
    LobbyButtonThemeUI mCurTheme;

    /// <summary>
    /// The setter shows and hides this object rather than the component's own gameObject.
    /// </summary>
    public GameObject buttonUI;
    public Image bkgImage;
    public TextMeshProUGUI bottomLabel;
    public Button frame;
    public Image leftBadge;
    public Image rightBadge;
    public TextMeshProUGUI leftBadgeLabel;
    public TextMeshProUGUI rightBadgeLabel;
    public TextMeshProUGUI middleLabel;
    public TextMeshProUGUI topLabel;

    public GameObject realtimeIndicator;
    public GameObject asyncIndicator;

    public MenuGameItem gameItem
    {
        set
        {
            MenuGameItem item = value;
            mGameItem = value;
            if (null == item)
            {
                buttonUI.SetActive(false);
            }
            else
            {
                buttonUI.SetActive(true);
                // Cleared first because only the expired-challenge and timeout-ended branches
                // write it. Without this, a reused button would keep stale text.
                topLabel.text = string.Empty;
                // Async items get no indicator here, since asyncIndicator is switched off in both
                // branches.
                if (item.IsRealtime)
                {
                    asyncIndicator.SetActive(false);
                    realtimeIndicator.SetActive(true);
                }
                else
                {
                    asyncIndicator.SetActive(false);
                    realtimeIndicator.SetActive(false);
                }

                // Turn state is checked before the challenge and ended flags, so an in-progress
                // item always shows a turn theme.
                if (item.IsInProgress || item.IsWaitStart)
                {
                    middleLabel.text = "vs " + item.otherPlayer;
                    leftBadgeLabel.text = Math.Abs(item.MyAuth).ToString();
                    rightBadgeLabel.text = Math.Abs(item.OppAuth).ToString();
                    // For example, IsMyTurn true with IsLeagueGame false gives YourTurn.
                    ApplyMode(item.IsMyTurn ? item.IsLeagueGame ? LobbyButtonMode.YourTurnLeague : LobbyButtonMode.YourTurn : item.IsLeagueGame ? LobbyButtonMode.TheirTurnLeague : LobbyButtonMode.TheirTurn);
                }
                else if (item.IsChallenge)
                {
                    if (item.IsChallengeCancelled)
                    {
                        middleLabel.text = "vs " + item.otherPlayer + " : Cancelled";
                        ApplyMode(LobbyButtonMode.ChallengeInactive);
                        // The early returns keep cancelled, expired and declined challenges from
                        // being relabelled To or From below.
                        return;
                    }
                    if (item.IsChallengeTimedOut)
                    {
                        middleLabel.text = "vs " + item.otherPlayer + " : Cancelled";
                        topLabel.text = "Expired";
                        ApplyMode(LobbyButtonMode.ChallengeInactive);
                        return;
                    }
                    if (item.IsChallengeRejected)
                    {
                        middleLabel.text = "vs " + item.otherPlayer + " : Declined";
                        ApplyMode(LobbyButtonMode.ChallengeInactive);
                        return;
                    }
                    if (item.IsChallenger)
                    {
                        middleLabel.text = "To " + item.otherPlayer;
                        ApplyMode(LobbyButtonMode.ChallengeInactive);
                    }
                    else
                    {
                        middleLabel.text = "From " + item.otherPlayer;
                        ApplyMode(LobbyButtonMode.Challenge);
                    }
                }
                else if (item.IsEnded)
                {
                    middleLabel.text = "vs " + item.otherPlayer;
                    if (item.WinReason == "timeout")
                    {
                        topLabel.text = "Timed Out";
                    }
                    leftBadgeLabel.text = Math.Abs(item.MyAuth).ToString();
                    rightBadgeLabel.text = Math.Abs(item.OppAuth).ToString();
                    // For example, IsWinner false with IsLeagueGame true gives YouLostLeague.
                    ApplyMode(item.IsWinner ? item.IsLeagueGame ? LobbyButtonMode.YouWonLeague : LobbyButtonMode.YouWon : item.IsLeagueGame ? LobbyButtonMode.YouLostLeague : LobbyButtonMode.YouLost);
                }
                else if (item.IsWaitJoin)
                {
                    middleLabel.text = "Please Wait...";
                    ApplyMode(item.IsLeagueGame ? LobbyButtonMode.PleaseWaitMatchingLeague : LobbyButtonMode.PleaseWaitMatching);
                }
                else
                {
                    QualeniaLogger.Log("UNKNOWN MODE gid=" + item.GameId);
                    middleLabel.text = "Unknown mode";
                    // Unknown states are logged with their game id and shown with the YouLost
                    // theme.
                    ApplyMode(LobbyButtonMode.YouLost);
                }
            }

        }
    }

    public OnlineMainScriptUI screen;
    public LobbyButtonMode mode = LobbyButtonMode.Challenge;
    /// <summary>
    /// One outline width is shared by all themes and reapplied to bottomLabel on each theme change.
    /// </summary>
    public float labelOutlineWidth = 0.4f;

    public void ApplyMode(LobbyButtonMode amode)
    {
        // If no theme matches amode, nothing changes and Update keeps retrying.
        foreach (var theme in settingsPrefab.themes)
        {
            if (theme.mode == amode)
            {
                ApplyTheme(theme);
                break;
            }
        }
    }

    public void Update()
    {
        if (mCurTheme == null || mCurTheme.mode != mode)
        {
            ApplyMode(mode);
        }
    }

    public void ApplyTheme(LobbyButtonThemeUI theme)
    {
        bkgImage.sprite = theme.bkgSprite;
        
        bottomLabel.text = theme.labelText;
        // With a gradient, the preset is assigned and vertex gradients are enabled. Without one,
        // vertex gradients are turned off so a previous theme's gradient doesn't linger.
        if (theme.labelGradient != null)
        {
            bottomLabel.colorGradientPreset = theme.labelGradient;
            bottomLabel.enableVertexGradient = true;
        }
        else
        {
            bottomLabel.enableVertexGradient = false;
        }
        bottomLabel.outlineColor = theme.labelOutline;
        bottomLabel.outlineWidth = labelOutlineWidth;

        frame.image.sprite = theme.frameSprite;
        // A fresh SpriteState replaces all the state sprites. Hover and pressed share
        // frameSpriteHover, and disabled reuses the normal frame. These only show when the
        // Button's transition is set to sprite swap.
        SpriteState spriteState = new SpriteState();
        spriteState.highlightedSprite = theme.frameSpriteHover;
        spriteState.pressedSprite = theme.frameSpriteHover;
        spriteState.disabledSprite = theme.frameSprite;
        frame.spriteState = spriteState;

        leftBadge.sprite = theme.leftBadgeSprite;
        // A badge image is hidden when its theme has no sprite, so a null sprite doesn't render as
        // a plain box.
        leftBadge.enabled = theme.leftBadgeSprite != null;
        leftBadgeLabel.enabled = !theme.hideAuthority;
        leftBadgeLabel.color = theme.authorityColorLeft;
        leftBadgeLabel.outlineColor = theme.authorityOutlineColorLeft;

        rightBadge.sprite = theme.rightBadgeSprite;
        rightBadge.enabled = theme.rightBadgeSprite != null;
        rightBadgeLabel.enabled = !theme.hideAuthority;
        rightBadgeLabel.color = theme.authorityColorRight;
        rightBadgeLabel.outlineColor = theme.authorityOutlineColorRight;

        mCurTheme = theme;
        // Syncing mode stops Update from reapplying the same theme every frame.
        mode = theme.mode;
    }

    public void OnClick()
    {
        // Assumes gameItem was set to an item. Queue entries only open the cancel popup, with
        // false.
        if (mGameItem.IsQueue)
        {
            screen.ShowCancelPopup(mGameItem, false);
            return;
        }

        // Timed-out games ignore clicks. This runs before the challenge and ended checks.
        if (mGameItem.WinReason == "timeout") return;

        if (mGameItem.IsChallenge)
        {
            if (!mGameItem.IsChallenger && !mGameItem.IsChallengeRejected)
            {
                screen.GoChallengeScreen(mGameItem);
            }
            else if (mGameItem.IsChallenger && !mGameItem.IsChallengeRejected && !mGameItem.IsInProgress)
            {
                screen.ShowCancelPopup(mGameItem, true);
            }
        }
        else if (mGameItem.IsEnded)
        {
            screen.PromptEndedGame(mGameItem);
        }
        else
        {
            // Unlike LobbyButton, ordinary games start here directly through
            // UnityGameStateInitializer, passing the screen's gameMovesCall.
            UnityGameStateInitializer.StartOnlineGame(mGameItem, screen.gameMovesCall, false, false);
        }
    }

    MenuGameItem mGameItem;

}
