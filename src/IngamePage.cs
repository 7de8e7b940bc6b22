/*
 * Drives the in-game overlay. Each frame it copies the four synced player records from the DFE
 * singleton into the HUD slots, shows round time and mode text, moves the selection marker, and
 * enables the two costliest unit buttons by income. Unit buttons in btnz select a unit on click
 * and show a stat tooltip on drag. Emoji, chat and quit buttons route to PlayerInstance.self, the
 * chat input and DFE.LeaveGame. MsgOutput and ChangeMorale are entry points for floating pooled
 * labels across the screen or between HUD slots.
 */
using UnityEngine;
using System;

public class IngamePage : MonoBehaviour {
	/// <summary>
	/// Set in Awake. ChangeMorale and MsgOutput reach their labels and parents through it, so the
	/// last IngamePage to wake is the one they use.
	/// </summary>
	public static IngamePage instance;
	public UIPanel tip;
	public GameObject howtoplay;
	public GameObject quit_btn;
	public PlayerHUDInfo playerHUD1;
	public PlayerHUDInfo playerHUD2;
	public PlayerHUDInfo playerHUD3;
	public PlayerHUDInfo playerHUD4;
	public PlayerInfo playerInfo;
	public UIInput input;
	public GameObject chat;
	public GameObject emojiBar;
	public GameObject[] emojis;
	public GameObject[] btnz;

	/// <summary>
	/// Cached DFE singleton from Awake; Update does nothing until its gameRunning flag is set.
	/// </summary>
	DFE gm;
	public UILabel time;
	public UILabel modeInfo;
	public Transform sign;
	public Transform upperBar;
	
	void Awake () {
		instance = this;
		gm = DFE.instance;
		// These labels are looked up by scene object name, which overwrites any inspector
		// assignment. If no active object has that name, GetComponent is called on null and fails.
		time = GameObject.Find("time_txt").GetComponent<UILabel>();
		modeInfo = GameObject.Find("modeInfo_txt").GetComponent<UILabel>();
		// All four HUD slots share OnHUDClick, which tells them apart by the clicked object's own
		// PlayerHUDInfo.
		UIEventListener.Get(playerHUD1.gameObject).onClick += OnHUDClick;
		UIEventListener.Get(playerHUD2.gameObject).onClick += OnHUDClick;
		UIEventListener.Get(playerHUD3.gameObject).onClick += OnHUDClick;
		UIEventListener.Get(playerHUD4.gameObject).onClick += OnHUDClick;
		UIEventListener.Get(quit_btn).onClick += OnQuitClick;

		// The sibling index of each btnz entry is its unit id, used for selection and for the
		// grid.entities lookup; reordering children changes which unit a button means.
		foreach(GameObject go in btnz) {
			UIEventListener.Get(go).onClick += OnClick;
			UIEventListener.Get(go).onDrag += onDrag;
		}
		foreach(GameObject go in emojis) {
			UIEventListener.Get(go).onClick += EmojiPop;
		}
		UIEventListener.Get(chat).onClick += OnChat;

		// MsgInput runs each time the chat input is submitted.
		input.onSubmit.Add(new EventDelegate(MsgInput));
	}

    void OnEnable() {
        // The game music restarts only if another clip is playing, so re-enabling the page
        // mid-game keeps the current track.
        if(SoundManager.bgmPlayingClip != "sd_game") SoundManager.PlayBGM("sd_game", 2);
        // Enabling the page is what starts the match in DFE. The help panel and player card start
        // hidden, emojis are offered only online, and the third and fourth HUD slots appear only
        // in 2v2.
        DFE.instance.StartGame();
		howtoplay.SetActive(false);
		playerInfo.gameObject.SetActive(false);
		emojiBar.SetActive(!BattleNet.offlineMode);
		playerHUD3.gameObject.SetActive(DFE.instance.is2v2);
		playerHUD4.gameObject.SetActive(DFE.instance.is2v2);
    }
    void Update() {
		if(!gm.gameRunning) return;
		
		// Emoji buttons are shown only while DFE holds a sync record for the local player's id.
		foreach(GameObject go in emojis) {
			go.SetActive(DFE.instance.GetPlayerSyncData(PlayerInstance.self.playerId) != null);
		}

        playerHUD1.playerData = gm.playerSyncData1;
        playerHUD2.playerData = gm.playerSyncData2;
        playerHUD3.playerData = gm.playerSyncData3;
        playerHUD4.playerData = gm.playerSyncData4;
        // Round time is truncated toward zero, so 12.9 displays as 12.
        time.text = ((int)gm.roundTime).ToString();
		// Offline, the label shows round, elapsed time and a localized mode name. Online it shows
		// round and time only for members and is blank for everyone else.
		if(BattleNet.offlineMode) {
			modeInfo.text = Localization.Format("game-round", DFE.instance.round.ToString())
				+ "\n" + Localization.Format("game-time", TimeDisplay(gm.gameTime))
				+ "\n" + Localization.Get("mode" + gm.gameType);
		}else{
			modeInfo.text = GameData.user.isMember ? 
				Localization.Format("game-round", DFE.instance.round.ToString())
				+ "\n" + Localization.Format("game-time", TimeDisplay(gm.gameTime)) : string.Empty;
		}	

		if(PlayerSyncData.self != null){
			// The marker sits on the button whose index is the selected unit id, and is visible
			// only when the synced selected flag is exactly 1.
			sign.position = btnz[PlayerInstance.self.id].transform.position;
            if (PlayerSyncData.self.selected == 1) {
				sign.gameObject.SetActive(true);   
			}else{
				sign.gameObject.SetActive(false);
			}

            // Buttons 14 and 15 unlock at incomes of 900 and 1500. With income 1000, only button
            // 14 is clickable.
            btnz[14].GetComponent<UIButton>().isEnabled = PlayerSyncData.self.income >= 900;
            btnz[15].GetComponent<UIButton>().isEnabled = PlayerSyncData.self.income >= 1500;
		}
		
		// Any left press hides the tooltip; a drag that follows can reopen it through onDrag.
		if(Input.GetMouseButtonDown(0)){
			HideTooltip();
		}
	}

    /// <summary>
    /// Checks the four slots in order and returns the first whose playerId equals name, or null if
    /// none does.
    /// </summary>
    public PlayerHUDInfo GetPlayerHUD(string name) {
        if (playerHUD1.playerId == name) return playerHUD1;
        if (playerHUD2.playerId == name) return playerHUD2;
        if (playerHUD3.playerId == name) return playerHUD3;
        if (playerHUD4.playerId == name) return playerHUD4;
        return null;
    }

    void OnHUDClick(GameObject go) {
		// Player cards are not shown offline.
		if(BattleNet.offlineMode) return;
		
		playerInfo.Show(go.GetComponent<PlayerHUDInfo>().playerData);
	}

    void OnQuitClick(GameObject go) {
        // In a quick match online, the server is told about the escape first and the user record
        // refreshed; leaving happens on success or error alike. The quit is tracked right away,
        // before either callback.
        if (BattleNet.isOnline && DFE.instance.gameType == (int)GameType.Match) CloudNet.Escape(s => {
            GameData.UpdateUser(s);
            DFE.instance.LeaveGame();
        }, e => DFE.instance.LeaveGame());
        else DFE.instance.LeaveGame();
        Tracking.MissionFailed(DFE.instance.gameType.ToString(), "quit");
    }
	
	/// <summary>
	/// A drag step longer than about 2.83 units (squared length over 8) opens the tooltip. This
	/// happens only while alpha is 0, meaning hidden, so later drag frames don't restart the fade.
	/// </summary>
	void onDrag(GameObject go, Vector2 delta){
		if(delta.sqrMagnitude > 8f && tip.alpha == 0){
			ShowTooltip(go);
		}
	}

	void onTooltip(GameObject go, bool isShow){
		if(isShow){
			ShowTooltip(go);
		}else{
			HideTooltip();
		}
	}
	
	void OnClick(GameObject go){
		// Selection is by sibling index, so clicking the fourth child sets the id to 3.
		PlayerInstance.self.id = go.transform.GetSiblingIndex();
	}
	
	public void ShowTip(){
		Tracking.Event("pages", "pos", "HelpPage");
		howtoplay.SetActive(true);
	}
	
	public void CloseTip(){
		howtoplay.SetActive(false);
	}
	
	/// <summary>
	/// Reads the entity at the button's own index, so btnz and gm.grid.entities must share order.
	/// armorTypeID 0 reads as light and any other value as armored. The icon copies the button's
	/// sprite name.
	/// </summary>
	void SetTooltip(int id){
		EntityInfo e = gm.grid.entities[id];
		UILabel label = tip.GetComponentInChildren<UILabel>();
		label.text = Localization.Format("trooptip", 
		    Localization.Get(e.name),
		    e.cost, e.population, e.income, e.hp, e.armor, 
		    e.armorTypeID == 0 ? Localization.Get("light") : Localization.Get("armored"), e.moveSpeed,
		    e.damage1, e.damage2, e.range, e.weaponSpeed);
		UISprite sp = GameObject.Find("tipsicon").GetComponent<UISprite>();
		sp.spriteName = btnz[id].GetComponent<UISprite>().spriteName;
    }
	
	/// <summary>
	/// The tip first snaps 20 units below the button, with x clamped to -435..417. It then fades in
	/// and rises onto the button over 0.2 seconds. For a button at x -500, the tip lands at x -435.
	/// </summary>
	void ShowTooltip(GameObject go){
        int id = go.transform.GetSiblingIndex();
		SetTooltip(id);
		Vector3 temp = go.transform.localPosition;
		temp.x = Mathf.Clamp(temp.x, -435, 417);
		tip.alpha = 0;
		tip.transform.localPosition = temp - new Vector3(0, 20, 0);
		TweenAlpha.Begin(tip.gameObject, 0.2f, 1f);
		TweenPosition.Begin(tip.gameObject, 0.2f, temp);
	}
	
	/// <summary>
	/// Hidden means alpha 0 and parked at (1000, 1000, 1000); onDrag relies on the zero alpha.
	/// </summary>
	void HideTooltip(){
		tip.alpha = 0;
		tip.transform.localPosition = Vector3.one * 1000;
	}
	
	void EmojiPop(GameObject emoji){
		// The emoji id is the single character at index 5 of the object's name, so a name whose
		// sixth character is 3 gives id 3. A shorter name, or a non-digit there, throws.
		int id = int.Parse(emoji.name.Substring(5, 1));
		PlayerInstance.self.ShowEmoji(id);
	}
	
	void OnChat(GameObject emoji){
		// Focuses the chat input so typing goes to it; submitting then reaches MsgInput.
		input.isSelected = true;
	}
	
	/// <summary>
	/// Empty submissions are ignored. Otherwise the text gets the nickname prefix, and member
	/// colouring if the user is a member. It is then handed to PlayerInstance.self.ShowMsg and the
	/// field is cleared.
	/// </summary>
	void MsgInput(){
		string text = input.value;
		if (text.Length > 0){
			text = GameData.user.nickname + ": " + text;
			if(GameData.user.isMember){
				text = PlayerData.DisplayColorText(text);
			}
			PlayerInstance.self.ShowMsg(text);
			input.value = string.Empty;
		}
	}

	public void MsgOutput(string str){
		// A message enters at half the first UIRoot's manual width, at a random height in
		// -150..149. Over 14 seconds it slides to one label width past the opposite edge, then
		// returns to the pool. With width 1280, it goes from x 640 to -(640 + label width).
		float halfScreenWidth = UIRoot.list[0].manualWidth / 2;
		UILabel msg = GameObjectPool.Instantiate<UILabel>("MsgText", instance.transform, 
			new Vector3(halfScreenWidth, UnityEngine.Random.Range(-150, 150), 0));

		msg.text = str;
		TweenPosition tp = TweenPosition.Begin(msg.gameObject, 14, new Vector3(-(halfScreenWidth + msg.width), msg.transform.localPosition.y, 0));
		tp.AddOnFinished(()=>{
			GameObjectPool.Recycle(msg.gameObject);
		});
	}
	
	/// <summary>
	/// If both names resolve to different HUD slots, a token flies from source to target in one
	/// second, then the target bobs. If the slots are the same, or either name is unresolved, the
	/// target bobs at once.
	/// </summary>
	public void ChangeMorale(string from, string target, int offset){
		PlayerHUDInfo h1 = instance.GetPlayerHUD(from);
		PlayerHUDInfo h2 = instance.GetPlayerHUD(target);
		if(h1 != null && h2 != null){
            if (h1 != h2) {
                UILabel msg = GameObjectPool.Instantiate<UILabel>("MsgText2", instance.upperBar, h1.transform.localPosition + h1.pos.localPosition);
                msg.text = "(g)";
                TweenPosition tp = TweenPosition.Begin(msg.gameObject, 1f, h2.transform.localPosition + h2.pos.transform.localPosition);
                tp.AddOnFinished(() => {
                    DestroyImmediate(msg.gameObject);
                    MoraleBob(h2, offset);
                });
            }else {
                MoraleBob(h2, offset);
            }
        }else{
            MoraleBob(h2, offset);
        }
    }

    /// <summary>
    /// Shows the offset above the slot, rising 35 units over 0.8 seconds before the label is
    /// destroyed. Positive values get a plus and one colour tag; zero and negatives get another
    /// tag, so 5 shows +5 and -3 shows -3.
    /// </summary>
    void MoraleBob(PlayerHUDInfo playerhud2, int offset) {
        UILabel msg2 = GameObjectPool.Instantiate<UILabel>("MsgText2", instance.upperBar, playerhud2.transform.localPosition + playerhud2.pos.transform.localPosition);
        if (offset > 0) msg2.text = "[82FA58]+" + offset;
        else msg2.text = "[FA5858]" + offset;

        TweenPosition tp = TweenPosition.Begin(msg2.gameObject, 0.8f, msg2.transform.localPosition + new Vector3(0, 35, 0));
        tp.AddOnFinished(() => {
            DestroyImmediate(msg2.gameObject);
        });
    }

	void OnGUI(){
		// Only in the editor on macOS: an on-screen "win" button sets the second player's boss hp
		// to 1.
		if(Application.platform == RuntimePlatform.OSXEditor){
			if(GUI.Button(new Rect(0, 300, 200, 100), "win")){
                DFE.instance.playerSyncData2.boss.hp = 1f;
			}
		}
	}

    /// <summary>
    /// Truncates to whole seconds and formats as zero-padded mm:ss, so 125.7 gives 02:05. Minutes
    /// are not capped, so 6000 gives 100:00.
    /// </summary>
    string TimeDisplay(float s) {
        int ss = (int)s;
        int seconds = ss % 60;
        int minutes = ss / 60;
        string seconds_str = seconds < 10 ? "0" + seconds : seconds.ToString();
        string minutes_str = minutes < 10 ? "0" + minutes : minutes.ToString();
        return minutes_str + ":" + seconds_str;
    }
}
