/*
 * Private room panel: the create buttons make 2- or 4-player games, and the join button or
 * submitting the code field joins by room code. BattleNet callbacks either show the code-error
 * text or close the root popup once in a room.
 */
using UnityEngine;

public class PrivateBtns : MonoBehaviour
{
    public UIInput code_txt;
    public UILabel info_txt;
    public GameObject create_btn1;
    public GameObject create_btn2;
    public GameObject join_btn;

    // Use this for initialization
    void Start ()
    {
        UIEventListener.Get(create_btn1).onClick += ClickBtn;
        UIEventListener.Get(create_btn2).onClick += ClickBtn;
        UIEventListener.Get(join_btn).onClick += ClickBtn;
        BattleNet.OnJoinRoomFailed += OnJoinRoomFailed;
        BattleNet.OnInRoom += OnInRoom;
        code_txt.onSubmit.Add(new EventDelegate(JoinRoom));
    }

    void OnEnable()
    {
        // Each opening starts with an empty code and the default prompt, which clears any earlier
        // error text.
        code_txt.value = string.Empty;
        info_txt.text = Localization.Get("input-roomcode");
    }

    void ClickBtn(GameObject go)
    {
        if (go == create_btn1)
            Lobby.instance.CreatePrivateGame(2);
        if (go == create_btn2)
            Lobby.instance.CreatePrivateGame(4);
        if (go == join_btn)
            JoinRoom();
    }

    void JoinRoom()
    {
        // An empty code never reaches BattleNet; the info label is bobbed instead.
        if (code_txt.value != string.Empty)
            BattleNet.JoinRoom(code_txt.value);
        else
            Warning();
    }

    void OnJoinRoomFailed()
    {
        info_txt.text = Localization.Get("roomcode-error");
        Warning();
    }

    void Warning()
    {
        Utils.Bob(info_txt.gameObject);
    }

    void OnInRoom()
    {
        MyPage.RootPopDown();
    }
}
