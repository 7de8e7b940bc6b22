/*
 * Keeps the match state in step over Photon. The owner of this view writes the terrain, the round
 * timer in whole seconds and seven fields for each of the four slots, and every other client reads
 * them back into its DFE in the same order. That is 2 + 4 × 7 = 30 values per update. Any change
 * to one branch must be made to the other in the same position, or the later reads get the wrong
 * values or fail their casts.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class NetGame : Photon.MonoBehaviour
{
	public DFE gm;

	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{ 
			//房主
			stream.SendNext(gm.terrainId);
			// Truncated to whole seconds, so a receiver sees 4.7 as 4 and its timer moves in
			// steps.
			stream.SendNext((int)gm.roundTime);
			
			//玩家1
			stream.SendNext (gm.playerSyncData1.playerId);
			// hp is sent as stored and read back as float, so it must stay a float.
			stream.SendNext (gm.playerSyncData1.hp);
			// Every numeric field except hp is cast to int for sending and read back with an int
			// cast.
			stream.SendNext ((int)gm.playerSyncData1.money);
			stream.SendNext ((int)gm.playerSyncData1.income);
			stream.SendNext ((int)gm.playerSyncData1.population);
			stream.SendNext ((int)gm.playerSyncData1.id);
			stream.SendNext ((int)gm.playerSyncData1.selected);

			//玩家2
			stream.SendNext (gm.playerSyncData2.playerId);
			stream.SendNext (gm.playerSyncData2.hp);
			stream.SendNext ((int)gm.playerSyncData2.money);
			stream.SendNext ((int)gm.playerSyncData2.income);
			stream.SendNext ((int)gm.playerSyncData2.population);
			stream.SendNext ((int)gm.playerSyncData2.id);
			stream.SendNext ((int)gm.playerSyncData2.selected);
			
			//玩家3
			stream.SendNext (gm.playerSyncData3.playerId);
			stream.SendNext (gm.playerSyncData3.hp);
			stream.SendNext ((int)gm.playerSyncData3.money);
			stream.SendNext ((int)gm.playerSyncData3.income);
			stream.SendNext ((int)gm.playerSyncData3.population);
			stream.SendNext ((int)gm.playerSyncData3.id);
			stream.SendNext ((int)gm.playerSyncData3.selected);
			
			//玩家4
			stream.SendNext (gm.playerSyncData4.playerId);
			stream.SendNext (gm.playerSyncData4.hp);
			stream.SendNext ((int)gm.playerSyncData4.money);
			stream.SendNext ((int)gm.playerSyncData4.income);
			stream.SendNext ((int)gm.playerSyncData4.population);
			stream.SendNext ((int)gm.playerSyncData4.id);
			stream.SendNext ((int)gm.playerSyncData4.selected);
		}
		else
		{
			// The reads below follow the write order above exactly.
			gm.terrainId = (int)stream.ReceiveNext();
			gm.roundTime = (int)stream.ReceiveNext();
			
			// Remote clients overwrite all four slots on each update, playerId included, so
			// GetPlayerSyncData on them matches the master's names.
			gm.playerSyncData1.playerId = (string)stream.ReceiveNext();
			gm.playerSyncData1.hp = (float)stream.ReceiveNext();
			gm.playerSyncData1.money = (int)stream.ReceiveNext();
			gm.playerSyncData1.income = (int)stream.ReceiveNext();
			gm.playerSyncData1.population = (int)stream.ReceiveNext();
			gm.playerSyncData1.id = (int)stream.ReceiveNext();
			gm.playerSyncData1.selected = (int)stream.ReceiveNext();

			gm.playerSyncData2.playerId = (string)stream.ReceiveNext();
			gm.playerSyncData2.hp = (float)stream.ReceiveNext();
			gm.playerSyncData2.money = (int)stream.ReceiveNext();
			gm.playerSyncData2.income = (int)stream.ReceiveNext();
			gm.playerSyncData2.population = (int)stream.ReceiveNext();
			gm.playerSyncData2.id = (int)stream.ReceiveNext();
			gm.playerSyncData2.selected = (int)stream.ReceiveNext();
			
			gm.playerSyncData3.playerId = (string)stream.ReceiveNext();
			gm.playerSyncData3.hp = (float)stream.ReceiveNext();
			gm.playerSyncData3.money = (int)stream.ReceiveNext();
			gm.playerSyncData3.income = (int)stream.ReceiveNext();
			gm.playerSyncData3.population = (int)stream.ReceiveNext();
			gm.playerSyncData3.id = (int)stream.ReceiveNext();
			gm.playerSyncData3.selected = (int)stream.ReceiveNext();
			
			gm.playerSyncData4.playerId = (string)stream.ReceiveNext();
			gm.playerSyncData4.hp = (float)stream.ReceiveNext();
			gm.playerSyncData4.money = (int)stream.ReceiveNext();
			gm.playerSyncData4.income = (int)stream.ReceiveNext();
			gm.playerSyncData4.population = (int)stream.ReceiveNext();
			gm.playerSyncData4.id = (int)stream.ReceiveNext();
			gm.playerSyncData4.selected = (int)stream.ReceiveNext();
		}
	}
}
