/*
 * Runs a match of up to four player slots. StartGame resets the slots and spawns each side's base
 * unit (id 16), and Update advances the clock while gameRunning is true. Only the master client
 * ticks the round timer and spawns units from each slot's selected id; NetGame copies the slot
 * data and timer to the other clients. Spawned troops call EntityBorn to take their stats from
 * grid and join teamA or teamB. A base unit's death goes through EntityDie and GameOver to the Win
 * or Lose coroutine, which opens the result page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class DFE : deEngine
{
	public float gameTime;
	public static DFE instance;
	public int round;
	public int incomeLimit;
	public int populationLimit;
	public bool gameRunning;

	public int gameType;
	public bool is2v2;
	public bool initAd;
	/// <summary>
	/// False until initAd is set; after that, ads show only for non-VIP users.
	/// </summary>
	public bool showAd 
	{
		get
		{
			if(initAd)
			{
				return !GameData.IsVip;
			}
			else
			{
				return false;
			}
		}
	}
	
	public ScaleSelf sign;
	/// <summary>
	/// EntityBorn puts troops whose object name begins with "A" in teamA and all others in teamB;
	/// OnLeftRoom destroys and empties both lists.
	/// </summary>
	public List<Troop> teamA = new List<Troop>();
	public List<Troop> teamB = new List<Troop>();
	public Grid grid = new Grid();
	public float roundTime = 5.0f;
	public float cdTime = 0.12f;
	public bool isWin;

	/// <summary>
	/// Slots are numbered by position: 1 and 3 spawn on the left (layer A), 2 and 4 on the right
	/// (layer B).
	/// </summary>
	public PlayerSyncData playerSyncData1 = new PlayerSyncData(1);
	public PlayerSyncData playerSyncData2 = new PlayerSyncData(2);
	public PlayerSyncData playerSyncData3 = new PlayerSyncData(3);
	public PlayerSyncData playerSyncData4 = new PlayerSyncData(4);

	/// <summary>
	/// Each flag limits its countdown sound to one play per round; SoundTimer clears them once the
	/// truncated roundTime is above 4.
	/// </summary>
	bool b_timer4, b_timer3, b_timer2, b_timer1, b_timer0;
	bool b_roundup;

	private void Awake()
	{
		instance = this;
		grid.Init();
	}

	private void Update()
	{
		if(!gameRunning)
		{
			return;
		}

		gameTime += Time.deltaTime;

		TimeRunning();
		SoundTimer();
	}

	public int terrainId = 1;

	private void TimeRunning()
	{
		// Only the master counts the round down; other clients receive roundTime through NetGame.
		if(!BattleNet.isMasterClient)
		{
			return;	
		}

		//时间逻辑
		roundTime -= Time.deltaTime;
		// With one second left, each slot gets RoundUp once, guarded by b_roundup until SoundTimer
		// clears it after the reset.
		if(roundTime < 1f && !b_roundup)
		{
			b_roundup = true;
			playerSyncData1.RoundUp(populationLimit);
			playerSyncData2.RoundUp(populationLimit);
			playerSyncData3.RoundUp(populationLimit);
			playerSyncData4.RoundUp(populationLimit);
		}
		
		if(roundTime < 0f)
		{
			// The first round lasts 6 seconds from StartGame; later rounds last 30.
			roundTime = 30;
		}
		
		// Spawning is throttled: after a pass over the four slots the next pass waits 0.08 s,
		// which at 60 fps is about every fifth frame.
		if(cdTime > 0)
		{
			cdTime -= Time.deltaTime;
		} 
		else
		{
			//create
			if(playerSyncData1.hp > 0 && playerSyncData1.selected == 1)
			{
				CreateUnit(playerSyncData1, playerSyncData1.id);
			}
			
			if(playerSyncData2.hp > 0 && playerSyncData2.selected == 1)
			{
				CreateUnit(playerSyncData2, playerSyncData2.id);
			}
			
			if(playerSyncData3.hp > 0 && playerSyncData3.selected == 1)
			{
				CreateUnit(playerSyncData3, playerSyncData3.id);
			}
			
			if(playerSyncData4.hp > 0 && playerSyncData4.selected == 1)
			{
				CreateUnit(playerSyncData4, playerSyncData4.id);
			}
			
			cdTime = 0.08f;
		}
	}
	
	private void SoundTimer()
	{
		// Works on the truncated time: roundTime 3.6 gives 3, so the third beep plays once within
		// [3,4); at 0 the cheer plays and round goes up.
		if((int)roundTime > 4)
		{
			b_timer4 = b_timer3 = b_timer2 = b_timer1 = b_timer0 = false;
			b_roundup = false;
		}
		
		if((int)roundTime == 4 && !b_timer4)
		{
			b_timer4 = true;
			SoundManager.PlaySFX("timer");
		}
		
		if((int)roundTime == 3 && !b_timer3)
		{
			b_timer3 = true;
			SoundManager.PlaySFX("timer");
		}

		if((int)roundTime == 2 && !b_timer2)
		{
			b_timer2 = true;
			SoundManager.PlaySFX("timer");
		}
		
		if((int)roundTime == 1 && !b_timer1)
		{
			b_timer1 = true;
			SoundManager.PlaySFX("timer");
		}
		
		if((int)roundTime == 0 && !b_timer0)
		{
			b_timer0 = true;
			SoundManager.PlaySFX("cheer");
			round ++;
		}
	}
	
	//-------PhotonNetwork---------
	
	public void StartSingleGame(int i)
	{
		// Sets up an offline room. Key "t" holds the game type and "i" the 2v2 flag, and StartGame
		// reads both back. Integer Random.Range excludes 5, so terrainId is 1 to 4.
		BattleNet.offlineMode = true;
		int maxPlayers = 2;
		Hashtable hash = new Hashtable();
		hash.Add("t", i);
		hash.Add("i", false);
		BattleNet.CreateRoom(null, maxPlayers, hash, null, null); 
		BattleNet.playerName = "player";
		terrainId = Random.Range(1, 5);
	}
	//开始游戏
	public void StartGame()
	{	
		AdBridge.HideBanner();
		if(instance.showAd)
		{
			AdBridge.RequestInterstital();
		}
		//地图切换
		tk2dTiledSprite ground = GameObject.Find("Ground").GetComponent<tk2dTiledSprite>();	
		// Picks the ground sprite named "terrain" plus terrainId, which clients receive from the
		// master through NetGame.
		ground.spriteId = ground.GetSpriteIdByName("terrain"+terrainId);

		GameCamera.instance.Reset();
		
		gameRunning = true;
		roundTime = 6f;
		round = 0;
		gameTime = 0;
		// When the room lacks these keys, the game defaults to type 1 and not 2v2.
		gameType = BattleNetExtension.GetValue<int>(BattleNet.room.customProperties, "t", 1);
		is2v2 = BattleNetExtension.GetValue<bool>(BattleNet.room.customProperties, "i", false);
		Tracking.MissionBegin (gameType.ToString ());
		playerSyncData1.SetData(0, 600, populationLimit);
		playerSyncData2.SetData(0, 600, populationLimit);
		playerSyncData3.SetData(0, 600, populationLimit);
		playerSyncData4.SetData(0, 600, populationLimit);

		// For types 1 to 4, slot 2 is named "com" and its income becomes 550, 650, 850 or 1100;
		// higher types keep the values set by SetData.
		if(gameType <= 4)
		{
			if(gameType == 1)
			{
				playerSyncData2.income = 550;
			}
			if(gameType == 2)
			{
				playerSyncData2.income = 650;
			}
			if(gameType == 3)
			{
				playerSyncData2.income = 850;
			}
			if(gameType == 4)
			{
				playerSyncData2.income = 1100;
			}

			playerSyncData1.playerId = "player";
			playerSyncData2.playerId = "com";
		}
		
		//保卫老巢
		CreateUnit(playerSyncData1, 16);
		CreateUnit(playerSyncData2, 16);
		
		if(is2v2)
		{
			CreateUnit(playerSyncData3, 16);
			CreateUnit(playerSyncData4, 16);
		}
	}

	public void LeaveGame()
	{
		//状态暂停
		gameRunning = false;
		// The slots are cleared before leaving the room; offline games also drop all networked
		// objects and disconnect before returning to the title.
		ResetPlayerSyncData();
		BattleNet.LeaveRoom();
		
		//如果是单机模式
		if(BattleNet.offlineMode)
		{
			BattleNet.DestroyAll();
			BattleNet.Disconnect();
			//回首头页
			HUD.instance.GotoTitle();
		}
		else
		{
			//回多人页
			HUD.instance.GotoMultiPlay();
		}

		//显示广告
		if(instance.showAd)
		{
			AdBridge.ShowInterstital();
		}

	}

	public void ResetPlayerSyncData()
	{
		playerSyncData1.Reset();
		playerSyncData2.Reset();
		playerSyncData3.Reset();
		playerSyncData4.Reset();
	}

	public PlayerSyncData GetPlayerSyncData(string name)
	{
		// Returns the first slot, in slot order, whose playerId equals name, or null when none
		// matches.
		if(playerSyncData1.playerId == name)
		{
			return playerSyncData1;
		}
		if(playerSyncData2.playerId == name)
		{
			return playerSyncData2;
		}
		if(playerSyncData3.playerId == name)
		{
			return playerSyncData3;
		}
		if(playerSyncData4.playerId == name)
		{
			return playerSyncData4;
		}
		
		return null;
	}

	public int PlayerSyncDataCount
	{
		get
		{
			// Counts the slots whose playerId differs from string.Empty.
			int count = 0;
			
			if(playerSyncData1.playerId != string.Empty)
			{
				count ++;
			}
			if(playerSyncData2.playerId != string.Empty)
			{
				count ++;
			}
			if(playerSyncData3.playerId != string.Empty)
			{
				count ++;
			}
			if(playerSyncData4.playerId != string.Empty)
			{
				count ++;
			}
			
			return count;
		}
	}

	void OnLeftRoom()
	{
		foreach (Troop t in teamA)
		{
			Destroy(t.gameObject);
		}
		foreach (Troop t in teamB)
		{
			Destroy(t.gameObject);
		}

		teamA.Clear();
		teamB.Clear();
	}

	private void CreateUnit(PlayerSyncData player, int id)
	{
		// Only the master spawns units; the other clients get the instantiated objects.
		if(!BattleNet.isMasterClient)
		{
			return;
		}

		EntityInfo e = grid.entities[id];

		Vector3 position = Vector3.zero;
		// Position maps to spawn point: 1 gives (-8, 0.7), 2 gives (8, 0.7), 3 gives (-8, -0.7)
		// and 4 gives (8, -0.7).
		int px = player.position == 1 || player.position == 3 ? -1 : 1;
		int py = player.position==1 || player.position==2 ? 1 : -1;
		string layer = player.position == 1 || player.position == 3 ? "A" : "B"; //A B
		Vector3 spawnPoint = new Vector3 (px * 8, py * 0.7f, 0);
		// Base units sit exactly on the spawn point; other units are scattered within 0.5 units of
		// it.
		position = id == 16 ? spawnPoint : spawnPoint + (Vector3)Random.insideUnitCircle * 0.5f;
		// The prefab path is "Prefabs/" plus the layer and the entry's ss value, and photonId and
		// position travel as instantiation data. Nothing spawns when PayUnit returns false.
		if(player.PayUnit(e))
		{
			BattleNet.InstantiateSceneObject("Prefabs/" + layer + e.ss, position, Quaternion.identity, 0, new object[] { player.photonId, player.position});
		}
	}

	public void EntityBorn(Troop troop)
	{
		// Called for each spawned troop. It copies the troop's grid entry with scaling, e.g. range
		// 10 gives fireRangeX 3 and moveSpeed 2 gives 0.7.
		EntityInfo e = grid.entities[troop.id];
		troop.game = this;
		troop.x = troop.transform.position.x;
		troop.y = troop.transform.position.y;
		troop.z = 0;
		troop.moveSpeed = e.moveSpeed * 0.35f;
		troop.weaponSpeed = e.weaponSpeed * 0.5f;
		troop.damage1 = e.damage1;
		troop.damage2 = e.damage2;
		troop.armor = e.armor;
		troop.armorTypeID = e.armorTypeID;
		troop.hp = e.hp;
		troop.maxHp = e.hp;
		troop.wss = e.wss;
		troop.population = e.population;
		troop.fireRangeX = e.range * 0.3f;
		troop.transform.parent = this.transform;

		if(troop.name.StartsWith("A"))
		{
			troop.flagList = teamA;
			troop.targetList = teamB;
		}
		else
		{
			troop.flagList = teamB;
			troop.targetList = teamA;
		}

		// A troop owned by the local player sets the sign size to 56.
		if(troop.photonId == BattleNet.player.ID)
		{
			sign.size = 56;
		}

		// A base unit is stored as its slot's boss.
		if(troop.id == 16)
		{
			if(troop.position==1) playerSyncData1.boss = troop;
			if(troop.position==2) playerSyncData2.boss = troop;
			if(troop.position==3) playerSyncData3.boss = troop;
			if(troop.position==4) playerSyncData4.boss = troop;
		}
	}
	
	public void EntityDie(Troop troop)
	{
		// Only a base unit's death can end the game, and slot hp decides the side: in 2v2 a side
		// loses only when both of its slots have hp 0.
		if(troop.id != 16)
		{
			return;
		}
		
		if(is2v2)
		{
			if(playerSyncData1.hp == 0 && playerSyncData3.hp == 0)
			{
				GameOver(false, troop);
			}
			
			if(playerSyncData2.hp == 0 && playerSyncData4.hp == 0)
			{
				GameOver(true, troop);
			}
		}
		else
		{
			if(playerSyncData1.hp == 0)
			{
				GameOver(false, troop);
			}
			
			if(playerSyncData2.hp == 0)
			{
				GameOver(true, troop);
			}
		}
	}

	public void GameOver(bool isLeftWin, Troop lastDie)
	{
		// Slow motion at 0.2 while the camera zooms in on the last unit to die.
		Time.timeScale = 0.2f;
		GameCamera.instance.LookCare(lastDie.transform.position);
		// The left side holds slots 1 and 3; the local player wins when the winning side matches
		// the camera's isLeft.
		if(isLeftWin == true && GameCamera.instance.isLeft == 1 ||
		   isLeftWin == false && GameCamera.instance.isLeft == 0)
		{
			StartCoroutine(Win());
		}
		else
		{
			StartCoroutine(Lose());
		}
	}
	
	private IEnumerator Win()
	{
		// WaitForSeconds follows timeScale, so at 0.2 this waits about 1.75 real seconds before
		// normal speed returns.
		yield return new WaitForSeconds(0.35f);
		Time.timeScale = 1;
		gameRunning = false;
		
		yield return new WaitForSeconds(0.1f);
		isWin = true;
		Tracking.MissionCompleted (gameType.ToString());
		// Only a quick match reports the result to the server; its reply is a JSON object with
		// string "exp" and "gold" that are added to the local user.
		if(gameType == (int)GameType.Match)
		{
			CloudNet.Win(s=>{
				Dictionary<string,string> dic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string,string>> (s);
				ResultPlayer.addexp = dic ["exp"];
				ResultPlayer.addgold = dic ["gold"];
				GameData.user.win ++;
				GameData.user.exp += System.Convert.ToInt32 (ResultPlayer.addexp);
				GameData.user.gold += System.Convert.ToInt32 (ResultPlayer.addgold);

				MyPage.RootSwitchTo("ResultPage");
			},e=>{
				MyPage.RootSwitchTo("ResultPage");
			});
		}
		else
		{
			MyPage.RootSwitchTo("ResultPage");
		}
	}
	
	private IEnumerator Lose()
	{
		yield return new WaitForSeconds(0.35f);
		Time.timeScale = 1;
		gameRunning = false;
		
		yield return new WaitForSeconds(0.1f);
		isWin = false;
		// Offline losses are tracked as failed missions and online losses as completed ones.
		if(BattleNet.offlineMode)
		{
			Tracking.MissionFailed (gameType.ToString (), "die");
		} 
		else
		{
			Tracking.MissionCompleted(gameType.ToString ());
		}
		if(gameType == (int)GameType.Match)
		{
			// Expects the same reply format as a win, but counts a loss.
			CloudNet.Lose(s=>{
				Dictionary<string,string> dic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string,string>> (s);
				ResultPlayer.addexp = dic ["exp"];
				ResultPlayer.addgold = dic ["gold"];
				GameData.user.lose ++;

				GameData.user.exp += System.Convert.ToInt32 (ResultPlayer.addexp);
				GameData.user.gold += System.Convert.ToInt32 (ResultPlayer.addgold);
				
				MyPage.RootSwitchTo("ResultPage");
			},e=>{
				MyPage.RootSwitchTo("ResultPage");
			});
		}
		else
		{
			MyPage.RootSwitchTo("ResultPage");
		}
	}
}
