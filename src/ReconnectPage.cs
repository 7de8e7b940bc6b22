/*
 * Reconnect prompt. Both buttons reconnect through HUD, cancel first leaving the current game, and
 * the page hides itself once BattleNet reports the lobby.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class ReconnectPage : MonoBehaviour {
	public GameObject reconnect_btn;
	public GameObject cancel_btn;
	
	void Awake () {
		UIEventListener.Get(reconnect_btn).onClick += onReconnect;
		UIEventListener.Get(cancel_btn).onClick += onCancel;
        // The lobby handler is added in Awake and removed in OnDestroy.
        BattleNet.OnInLobby += GotoLobby;
	}

	void OnDestroy(){
		BattleNet.OnInLobby -= GotoLobby;
	}
	
	void OnEnable(){
		// Each time it is shown, the page is recentred on its parent.
		transform.localPosition = Vector3.zero;
	}
	
	void GotoLobby(){
		gameObject.SetActive(false);
	}

    void onReconnect(GameObject go) {
        HUD.instance.Connect();
    }

	void onCancel(GameObject go){
		DFE.instance.LeaveGame();
        HUD.instance.Connect();
	}
}
