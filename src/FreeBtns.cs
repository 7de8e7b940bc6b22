/*
 * Lobby buttons for free games: the 1v1 button creates one with 2 and the 2v2 button with 4, and
 * the root popup closes once BattleNet reports entering a room.
 */
using UnityEngine;

public class FreeBtns : MonoBehaviour {
    public GameObject game1v1_btn;
    public GameObject game2v2_btn;

    // Use this for initialization
    void Start ()
    {
        UIEventListener.Get(game1v1_btn).onClick += ClickBtn;
        UIEventListener.Get(game2v2_btn).onClick += ClickBtn;
        BattleNet.OnInRoom += OnInRoom;
    }

    void ClickBtn(GameObject go)
    {
        if (go == game1v1_btn)
            Lobby.instance.CreateFreeGame(2);

        if (go == game2v2_btn)
            Lobby.instance.CreateFreeGame(4);
    }

    void OnInRoom()
    {
        MyPage.RootPopDown();
    }
}
