/*
 * Fetches the leaderboard through CloudNet once on Start and deserializes the JSON reply into
 * PlayerData entries. It then fills the grid with one pooled row per entry, passing each entry's
 * zero-based rank.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class Leaderboard : MonoBehaviour {

	public GameObject leaderboardResult;
	public Transform grid;
	public GameObject btn_close;
	public GameObject loading;

	List<PlayerData> players;
	
	void Start () {
		UIEventListener.Get(btn_close).onClick += OnClick;

		// The row template is moved out of the grid and hidden, so DestroyChildren in ShowResult
		// never removes it.
		leaderboardResult.transform.parent = this.transform;
		leaderboardResult.SetActive(false);

		CloudNet.Leaderboard(s=>{
			players = JsonConvert.DeserializeObject<List<PlayerData>>(s);
            loading.SetActive(false);
			ShowResult();
		});
	}

	void OnClick(GameObject go){
		if(go == btn_close){
			MyPage.RootPopDown();
		}
	}

	void ShowResult(){
		grid.gameObject.DestroyChildren();

		for(int i=0; i<players.Count; i++){
			PlayerData player = players[i];
			LeaderboardResult lr = GameObjectPool.Instantiate<LeaderboardResult>(leaderboardResult, grid, Vector3.zero);
			lr.Init(player, i);
		}
		grid.GetComponent<UIScrollView>().ResetPosition();
		grid.GetComponent<UIGrid>().Reposition();
	}
}
