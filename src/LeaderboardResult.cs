/*
 * Fills one leaderboard row from a PlayerData: the index is zero-based, so 0 shows "1.", and the
 * label named winpct receives the level derived from exp.
 */
using UnityEngine;

public class LeaderboardResult : MonoBehaviour
{
	// 序号
	public UILabel no;
	// 用户名字
	public UILabel playerName;
	// 国家
	public UISprite flag;
	// 赢的场数
	public UILabel win;
	public UILabel winpct;
	// 自己拥有的金钱
	public UILabel gold;

    public void Init(PlayerData player, int index)
    {
        no.text = (index + 1) + ".";
        win.text = player.win.ToString();
        playerName.text = player.displayname;
        flag.spriteName = player.country + "_32";
        flag.MakePixelPerfect();
        winpct.text = "Lv." + PlayerData.GetLv(player.exp);
        gold.text = "(g)" + player.gold;
    }

}
