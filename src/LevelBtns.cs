/*
 * Single-player difficulty buttons: a click first disconnects an online BattleNet session. It then
 * starts a single game with 1 to 4 for the easy, normal, hard and abyss buttons, and closes the
 * root popup.
 */
using UnityEngine;

public class LevelBtns : MonoBehaviour {
    public GameObject easy_btn;
    public GameObject normal_btn;
    public GameObject hard_btn;
    public GameObject abyss_btn;

    // Use this for initialization
    void Start ()
    {
        UIEventListener.Get(easy_btn).onClick += ClickBtn;
        UIEventListener.Get(normal_btn).onClick += ClickBtn;
        UIEventListener.Get(hard_btn).onClick += ClickBtn;
        UIEventListener.Get(abyss_btn).onClick += ClickBtn;
    }

    void ClickBtn(GameObject go)
    {
        if (BattleNet.isOnline)
            BattleNet.Disconnect();

        if (go == easy_btn)
            DFE.instance.StartSingleGame(1);
        else if (go == normal_btn)
            DFE.instance.StartSingleGame(2);
        else if (go == hard_btn)
            DFE.instance.StartSingleGame(3);
        else if (go == abyss_btn)
            DFE.instance.StartSingleGame(4);

        // The popup closes even when the clicked object matches none of the four buttons.
        MyPage.RootPopDown();
    }
}
