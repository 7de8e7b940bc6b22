/*
 * Slide-in friend panel kept as a static singleton: FriendWin toggles it between x 580 (closed)
 * and 164 (open), and rebuilds its rows from GameData.friends each time it opens. Lobby and room
 * events snap it back to closed. The edit button flips the static isEdit flag, which every
 * FriendListItem reads each frame to switch its button between invite and delete.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class FriendList : MonoBehaviour
{
    public static FriendList instance;
    public GameObject grid;
	public FriendListItem friendItem;
    public UILabel friendcount;
    public GameObject edit_btn;

    private bool isOpen = false;
    /// <summary>
    /// Static so that FriendListItem can read it without a reference; Init does not reset it.
    /// </summary>
    public static bool isEdit = false;
    private List<FriendListItem> friendItemList = new List<FriendListItem>();

    void Awake()
    {
        instance = this;
        BattleNet.OnInLobby += Init;
        BattleNet.OnInRoom += Init;
        UIEventListener.Get (edit_btn).onClick += onClick;
    }

    void Init()
    {
        isOpen = false;
        transform.localPosition = new Vector3(580, -33, 0);
    }

	void Update()
    {
        // Refreshes each row's TNet player every frame; a null result makes FriendListItem show
        // that friend as offline.
        foreach (FriendListItem item in friendItemList)
			item.tnetPlayer = SkyNet.FindPlayerByName (item.id);
    }

	public void ShowFriendList()
	{
		friendcount.text = Localization.Format("friend-num", GameData.friends.Count, GameData.user.friendsLimit);
        // Old rows are destroyed and the list is cleared before rebuilding, so calling this again
        // leaves no duplicates, as happens when FriendListItem rebuilds after a removal.
        grid.DestroyChildren();
        friendItemList.Clear();
        foreach (var i in GameData.friends)
		{
			FriendListItem item = GameObjectPool.Instantiate<FriendListItem>(friendItem.gameObject, grid.transform, Vector3.zero);
			item.Init(i.nickname, i.id);
            friendItemList.Add(item);
		}
		grid.GetComponent<UIScrollView>().ResetPosition();
        grid.GetComponent<UIGrid>().Reposition();
	}

	public void FriendWin()
    {
		if (isOpen) {
            isOpen = false;
            TweenPosition.Begin(gameObject, 0.2f, new Vector3(580, -33, 0));
		} else {
			isOpen = true;
			ShowFriendList();
            TweenPosition.Begin(gameObject, 0.2f, new Vector3(164, -33, 0));
		}
    }
    
	public void onClick(GameObject go){
        if (isEdit) {
            isEdit = false;
            edit_btn.GetComponentInChildren<UILabel>().text = Localization.Get("btn-edit");
            edit_btn.GetComponent<UISprite>().spriteName = "uit_bt_default_small_03_1-1";
        } else {
            isEdit = true;
            edit_btn.GetComponentInChildren<UILabel>().text = Localization.Get("btn-cancel");
            edit_btn.GetComponent<UISprite>().spriteName = "uit_bt_default_small_02_1-1";
        }
    }
}
