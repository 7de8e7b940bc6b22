/*
 * Player account record serialized with Json.NET. Level, membership and display name are computed
 * from the fields and left out of the JSON.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;


public class PlayerData
{
	public string id;
	public string nickname = string.Empty;
	public string username = string.Empty;
	public string password = "1";
	public string email = string.Empty;
	public string phone = string.Empty;
	public string country = "unknow";
	public int friendsLimit = 5;
	public int exp = 0;
	public int gold = 0;
	public int crystal = 0;
	public int charge = 0;
	public int good = 0;
	public int morale = 0;
	public int win = 0;
	public int lose = 0;
	public int escape = 0;
	public string createAt;
	public string updateAt;	
	public string memberAt;

	[JsonIgnore]
	public int lv
	{
		get{ 
			return GetLv(exp);			
		}
	}

	[JsonIgnore]
	public int memberDays
	{
		get{ 

			// A missing date becomes the earliest DateTime, which makes memberDays far negative,
			// so the player is not a member. The getter also writes this value back into memberAt.
			if(string.IsNullOrEmpty(memberAt)){
				memberAt = "0001-01-01 00:00:00";
			}

			return (int)(DateTime.Parse(memberAt)-GameData.date).TotalDays;
		}
	}
	
	[JsonIgnore]
	public bool isMember
	{
		get{ 
			// Zero days left still counts as a member.
			return memberDays >= 0 ? true : false;
		}
	}

	[JsonIgnore]
	public string displayname
	{
		get{
			return isMember ? "[ff0000]"+nickname+"[-]" : nickname;			
		}
	}

	public static int GetLv(int exp)
	{
		// Level n needs n(n-1)/2 exp: exp 0 gives 1, exp 1 gives 2 and exp 3 gives 3, capped at
		// 30.
		int lv = (int)(Mathf.Sqrt(2*exp + 0.25f) - 0.5f) + 1;

		lv = Mathf.Min(lv,30);
		return lv;
	}
		
	public static string DisplayColorText(string text)
	{
		return "[ff0000]"+text+"[-]";
	}
}
