/*
 * Header for the logged-in user, rebuilt from GameData.user every frame. The status line joins
 * level, wins, likes and morale, plus the days left when the user is a member. The name button
 * opens the NameWin popup.
 */
using UnityEngine;

public class PlayerBoard : MonoBehaviour
{
    public UILabel name_txt;
    public UISprite country_img;
    public UILabel win_lose_txt;
    public UILabel gold_txt;
    public UILabel crystal_txt;
    public GameObject namebtn;

    void Awake()
    {
        UIEventListener.Get(namebtn).onClick += namebtnClick;
    }

    void namebtnClick(GameObject go)
    {
        MyPage.RootPopUp("NameWin");
    }

    void OnEnable()
    {
        // Update reads GameData.user without a check, so the immediate refresh is skipped until a
        // user is loaded.
        if (GameData.user != null)
            Update();
    }

    void Update()
    {
        name_txt.text = GameData.user.displayname;
        gold_txt.text = "(g) " + GameData.user.gold;
        crystal_txt.text = "(c) " + GameData.user.crystal;
        // The status line is rebuilt from scratch each frame: "Lv." and the level, then each
        // localized part after two spaces.
        win_lose_txt.text = "Lv." + GameData.user.lv;
        win_lose_txt.text = win_lose_txt.text + "  " + Localization.Format("win", GameData.user.win.ToString());
        win_lose_txt.text = win_lose_txt.text + "  " + Localization.Format("good", GameData.user.good.ToString());
        win_lose_txt.text = win_lose_txt.text + "  " + Localization.Format("morale", GameData.user.morale.ToString());
        if (GameData.user.isMember)
        {
            win_lose_txt.text += Localization.Format("vip-left", GameData.user.memberDays.ToString());
        }
        country_img.spriteName = GameData.user.country + "_32";
        country_img.MakePixelPerfect();
    }
}
