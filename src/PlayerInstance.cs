/*
 * Holds the networked per-player object and the plain per-seat record that the battle reads.
 * BattleNet.Instantiate spawns PlayerInstance, and Create keeps the local one as self. On enable
 * it reads the owner's custom properties. In each Update it binds to the PlayerSyncData that DFE
 * keeps for its playerId, copies profile fields into it once, and on the master client pushes id
 * and selected. id, selected and ping travel through OnPhotonSerializeView. The RPC methods share
 * one pattern: the owner's call forwards itself to Others, then every client runs the local
 * effect. PlayerSyncData keeps money, income and population, charges unit purchases, pays income
 * each round and picks unit ids for empty seats.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class PlayerInstance : Photon.MonoBehaviour
{
	public static PlayerInstance self;
	public int id;
	public int selected;
	public int ping;

	public string playerId;
	public string playerName;
	public string country;
	public int lv;
	public int win;
	public int lose;
	public int good;
	public int morale;
	public bool vip;
	
	/// <summary>
	/// Seat of the local player's bound record, or 1 when there is no local instance or it is not
	/// bound yet.
	/// </summary>
	public static int selfPosition
	{
		get{ 
			if(self && self.playerSyncData != null)
			{
				return self.playerSyncData.position;
			}
			return 1;
		}
	}
	
	/// <summary>
	/// Falls back to the boss in DFE.instance.playerSyncData1 when the local instance has no bound
	/// record.
	/// </summary>
	public static Troop selfBoss {
		get{
			if(self && self.playerSyncData != null) {
				return self.playerSyncData.boss;
			}
			return DFE.instance.playerSyncData1.boss;
		}
	}
	
	public static void Create()
	{
		var go = BattleNet.Instantiate("Player",Vector3.zero,Quaternion.identity,0);
		self = go.GetComponent<PlayerInstance>();
	}
	
	/// <summary>
	/// Found by playerId in Update; it stays null until DFE has a record for that id.
	/// </summary>
	private PlayerSyncData playerSyncData;
	
	void OnEnable()
	{
		// The owner's name is the key later passed to GetPlayerSyncData. Missing custom properties
		// fall back to the defaults given here.
		playerId = photonView.owner.name;
		playerName = photonView.owner.customProperties.GetValue<string>("playerName","player");
		country = photonView.owner.customProperties.GetValue<string>("country","unknow");
		lv = photonView.owner.customProperties.GetValue<int>("lv",1);
		win = photonView.owner.customProperties.GetValue<int>("win",0);
		lose = photonView.owner.customProperties.GetValue<int>("lose",0);
		good = photonView.owner.customProperties.GetValue<int>("good",0);
		morale = photonView.owner.customProperties.GetValue<int>("morale",0);
		vip = photonView.owner.customProperties.GetValue<bool>("vip",false);
	}
	
	/// <summary>
	/// Seconds until ping is sampled again; it starts at 0, so the first sample comes one frame
	/// after binding and then about every 2 seconds.
	/// </summary>
	float pingTime;
	void Update()
	{
		// If the record now belongs to another player, it is released so the lookup below can
		// rebind. The back-reference is cleared only if it still points here, so another
		// instance's claim is left intact.
		if(playerSyncData != null && playerSyncData.playerId != playerId)
		{
			if(playerSyncData.player == this)
			{
				playerSyncData.player = null;
			}
			playerSyncData = null;
		}
		if(playerSyncData == null)
		{
			playerSyncData = DFE.instance.GetPlayerSyncData(playerId);
			if(playerSyncData != null)
			{
				InitPlayerSyncData();
			}
		}
		else
		{
			// Only the master copies this instance's id and selected into the shared record. Those
			// values are set locally or arrive through OnPhotonSerializeView.
			if(BattleNet.isMasterClient)
			{
				playerSyncData.id = id;
				playerSyncData.selected = selected;
			}
			
			if(pingTime < 0)
			{
				ping = BattleNet.ping;
				pingTime = 2;
			}
			else
			{
				pingTime -= Time.deltaTime;
			}
		}
	}
	
	void InitPlayerSyncData()
	{
		playerSyncData.player = this;
		playerSyncData.playerName = playerName;
		playerSyncData.country = country;
		playerSyncData.lv = lv;
		playerSyncData.win = win;
		playerSyncData.lose = lose;
		playerSyncData.good = good;
		playerSyncData.morale = morale;
		playerSyncData.vip = vip;
	}
	
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// Reads must follow the same order as writes (id, selected, ping), and each value is cast
		// back to int.
		if(stream.isWriting)
		{
			stream.SendNext(id);
			stream.SendNext(selected);
			stream.SendNext(ping);
		}
		else
		{
			id = (int)stream.ReceiveNext();
			selected = (int)stream.ReceiveNext();
			ping = (int)stream.ReceiveNext();
		}
	}
	
	[PunRPC]
	public void ShowEmoji(int id)
	{
		// An instance not yet bound to a record shows nothing and does not forward.
		if(playerSyncData == null)
			return;
		
		// On the owner this forwards to Others; receivers are not owners, so they only run the
		// local effect.
		if(photonView.isMine)
		{
			photonView.RPC("ShowEmoji",PhotonTargets.Others,id);
		}

		// The anchor is the object named msgPos plus the seat number. The stamp appears at a
		// random height between -60 and 60, scales in, drifts to x 350, fades after a 1 second
		// delay, and is recycled when the background fade finishes.
		Transform tf = GameObject.Find("msgPos" + playerSyncData.position).transform;
		
		var msg = GameObjectPool.Instantiate<EmojiMsg>("MsgEmoji",tf,new Vector3(0,UnityEngine.Random.Range(-60,60),0));
		msg.transform.localScale = Vector3.zero;
		msg.sprite.spriteName = "stamp" + id;

		TweenScale.Begin(msg.gameObject,0.3f,Vector3.one);
		
		TweenPosition.Begin(msg.gameObject,1.5f,new Vector3(350,msg.transform.localPosition.y,0));
		
		var bg = TweenAlpha.Begin(msg.bg.gameObject,0.3f,0);
		bg.delay = 1;
		bg.AddOnFinished(()=>{
			GameObjectPool.Recycle(msg.gameObject);
		});
		var ta2 = TweenAlpha.Begin(msg.sprite.gameObject,0.3f,0);
		ta2.delay = 1;
		
		SoundManager.PlaySFX("se_stamp");
	}
	
	[PunRPC]
	public void ShowMsg(string str)
	{
		if(photonView.isMine)
		{
			photonView.RPC("ShowMsg",PhotonTargets.Others,str);
		}
		// Shown on the room page if it is active, otherwise on the in-game page.
		if(InRoom.instance.isActiveAndEnabled) {
			InRoom.instance.MsgOutput(str);
		}else{
			IngamePage.instance.MsgOutput(str);
		}
		SoundManager.PlaySFX("se_stamp");
	}
	
	[PunRPC]
	public void StartGame()
	{
		// The owner only broadcasts. Remote clients start the room, and only when the room page is
		// active.
		if(photonView.isMine)
		{
			photonView.RPC("StartGame",PhotonTargets.Others);
		}
		else
		{
			if(InRoom.instance.isActiveAndEnabled) {
				InRoom.instance.StartRoom(null);
			}
		}
	}
	
	[PunRPC]
	public void ChangeMorale(string from,string target,int morale,int offset)
	{
		if(photonView.isMine)
		{
			photonView.RPC("ChangeMorale",PhotonTargets.Others,from, target, morale, offset);
		}
		// Every client stores morale as an absolute value for the target seat; only the offset
		// goes to the page for display.
		var sd = DFE.instance.GetPlayerSyncData(target);
		sd.morale = morale;
		IngamePage.instance.ChangeMorale(from,target,offset);
	}
	
	[PunRPC]
	public void Master()
	{
		if(photonView.isMine)
		{
			photonView.RPC("Master",PhotonTargets.Others);
		}
		
		// Every receiving client, and the owner, makes this view's owner the master client.
		BattleNet.SetMasterClient(BattleNet.FindPhotonPlayer(photonView.ownerId));
	}
}

/// <summary>
/// One record per seat held by DFE. It works without an attached PlayerInstance, and RoundUp treats
/// such seats as computer-controlled.
/// </summary>
[System.Serializable]
public class PlayerSyncData
{
	public string playerId = string.Empty;
	public Troop boss;
	public PlayerInstance player;
	public string playerName;
	public string country;
	public int lv = 0;
	public int win = 0;
	public int lose = 0;
	public int good = 0;
	public int morale = 0;
	public bool vip = false;
	
	/// <summary>
	/// Seat number. AI reads teamB for even seats and teamA for odd ones.
	/// </summary>
	public int position;
	public ObscuredInt money;
	public ObscuredInt income;
	public ObscuredInt population;
	
	public ObscuredInt id;
	public ObscuredInt selected;
	
	public float m_hp;
	
	/// <summary>
	/// Reset clears money, profile and ids but keeps position, lv and player. It sets selected to
	/// 1.
	/// </summary>
	public PlayerSyncData(int pos)
	{
		position = pos;
		Reset();
	}
	
	public int photonId {
		get{
			if(player!=null && player.photonView!=null) {
				return player.photonView.ownerId;
			}
			return 0;
		}
	}
	
	public static PlayerSyncData self
	{
		get{return DFE.instance.GetPlayerSyncData(BattleNet.playerName);}
	}
	
	/// <summary>
	/// Exposes boss health as a fraction of maxHp, and returns 0 without a boss. The getter
	/// refreshes m_hp. The setter scales back: for example, 0.5 with maxHp 200 sets boss.hp to 100.
	/// </summary>
	public float hp{
		get{
			if(boss != null) {
				m_hp = boss.hp/boss.maxHp;
				return m_hp;
			}
			return 0;
		}
		set{
			if(boss != null) {
				m_hp = value;
				boss.hp = boss.maxHp*value;
			}
		}
	}
	
	public void Reset()
	{
		boss = null;
		money = 0;
		income = 0;
		population = 0;
		id = 0;
		playerId = string.Empty;
		playerName = string.Empty;
		country = string.Empty;
		vip = false;
		
		selected = 1;
		win = 0;
		lose = 0;
		good = 0;
		morale = 0;
	}
	
	public void SetData(int money,int income,int population)
	{
		this.money = money;
		this.income = income;
		this.population = population;
	}
	
	/// <summary>
	/// Money and population must both cover the unit. For example, money 300 and population 2
	/// buying cost 250 and population 1 leaves 50 and 1. The added income is capped at
	/// DFE.instance.incomeLimit.
	/// </summary>
	public bool PayUnit(EntityInfo ei)
	{
		if(this.money - ei.cost >= 0 && this.population - ei.population >= 0)
		{
			this.population -= ei.population;
			this.money -= ei.cost;
			this.income += ei.income;
			this.income = Mathf.Min(this.income, DFE.instance.incomeLimit);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Population is refilled to the limit, not added to, and one round of income is paid. Only
	/// seats with no player pick a unit here.
	/// </summary>
	public void RoundUp(int limit)
	{
		population = limit;
		money += income;
		
		if(player == null) {
			AI ();
		}
	}
	
	void AI()
	{
		// risk is the chance of taking the counter-pick branch: never for gameType 1, half the
		// time for 2, and always for 3, 4 or any other value.
		float risk = 1;
		switch(DFE.instance.gameType) {
		case 1:
			risk = 0;
			break;
		case 2:
			risk = 0.5f;
			break;
		case 3:
			risk = 1;
			break;
		case 4:
			risk = 1;
			break;
		}
		
		// Sums population per troop id over the team list and takes the id with the largest total
		// as mainId. On a tie, the id reached first while scanning from the end of the list wins.
		var list = (position % 2 == 0)?DFE.instance.teamB:DFE.instance.teamA;
		int v = 0;
		
		if(risk>UnityEngine.Random.value)
		{
			v = list.Count;
			var dic = new Dictionary<int,int>();
			Troop t;
			int mainId = -1;
			int maxPopulation = 0;
			while(v-- > 0)
			{
				t = list[v];
				if(!dic.ContainsKey(t.id))
				{
					dic[t.id] = t.population;
				}
				else
				{
					dic[t.id]= dic[t.id] + t.population;
				}
				if(dic[t.id] > maxPopulation)
				{
					maxPopulation = dic[t.id];
					mainId = t.id;
				}
			}
			// Each known mainId has a fixed candidate set picked uniformly. Random.value times the
			// length floors to an index: 0.7 with three choices gives index 2.
			if(mainId == 0) {
				v = (income < 500)?0:3;
			}else if(mainId == 1) {
				int[] choices = {1,3,5};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else if(mainId == 2){
				int[] choices = {1,4,6,7,8};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else if(mainId == 3){
				int[] choices = {4,7,8};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else if(mainId == 4){
				int[] choices = {1,6,8};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else if(mainId == 5){
				int[] choices = {3,7,10};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else if(mainId == 6){
				int[] choices = {5,6,9,10};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else if(mainId == 7){
				int[] choices = {4,8,11};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else if(mainId == 8){
				int[] choices = {3,5,9,13};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else if(mainId == 9){
				int[] choices = {5,9,10,13};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else if(mainId == 10){
				int[] choices = {8,11,13};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else if(mainId == 11){
				int[] choices = {8,12,13};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else if(mainId == 12){
				int[] choices = {5,10,12,13};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else if(mainId == 13){
				int[] choices = {8,11,12,13,14};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else if(mainId == 14){
				int[] choices = {8,11,12,13,14};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else if(mainId == 15){
				int[] choices = {8,11,12,13,14,15};
				v = choices[(int)(UnityEngine.Random.value * choices.Length)];
			}else{
				// Reached with an empty list (mainId -1) or an unknown id. With income above 1000
				// it picks from 0 to 7, and above 4000 from 8 to 14, since the int Random.Range
				// excludes its upper bound.
				v = 0;
				if(income > 1000)
				{
					v = Random.Range(0,8);
				}
				if(income > 4000)
				{
					v = Random.Range(8,15);
				}
			}
		}
		else
		{
			// Random branch: income over 1200 allows ids 0 to 14, otherwise 0 to 7.
			v = income>1200?Random.Range(0,15):Random.Range(0,8);
		}

		// Above 15000 money, the choice is overridden with 14 or 15 whichever branch ran.
		if(money>15000)
		{
			int[] choices = {14,15};
			v = choices[(int)(UnityEngine.Random.value * choices.Length)];
		}
			id = v;
	}
}
