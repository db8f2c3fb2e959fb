/*
 * Fills one leaderboard row's labels and avatar from string values, highlighting the row whose
 * name matches the local player.
 */
using UnityEngine;


public class LeaderboardRowScript : MonoBehaviour
{
    public GuiLabel win;
    public GuiLabel lose;
    public GuiLabel level;
    public GuiLabel userName;
    public GuiImage avatar;
    public GuiLabel rank;

    public void SetRow(string rank, string avatarName, string userName, string level, string stars, string total_stars)
    {
        // A missing resource or a non-texture asset leaves the avatar texture null.
        avatar.texture = Resources.Load("avatar/" + avatarName) as Texture2D;

        // Rank and name get rich-text color only for the local player's row.
        if (userName==OnlineInfoManager.Instance.PlayerName)
        {
            this.rank.text = "<color=#87e3fc>" + rank + ".</color>";
            this.userName.text = "<color=#87e3fc>" + userName + "</color>";
        }
        else
        {
            this.rank.text = rank + ".";
            this.userName.text = userName;
        }

        // For example, level "5", stars "3", total_stars "10" shows "Level: 5  Wins: 3 / 10".
        this.level.text = string.Format("<color=grey>Level:</color> <color=yellow>{0}</color>  <color=grey>Wins:</color> <color=white>{1}</color><color=grey> / {2}</color>", level, stars, total_stars);
        win.text = string.Empty;
        lose.text = string.Empty;
    }
}
