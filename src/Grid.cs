/*
 * Loads the unit table from the "grids" CSV resource. Callers index entities directly by unit id,
 * so row order must match the ids.
 */
using UnityEngine;

public class Grid
{
	public EntityInfo[] entities;

	public void Init()
	{
		entities = CSV.ToClassArray<EntityInfo>(Resources.Load<TextAsset>("grids").text);
	}
}

public class EntityInfo
{
	public string name;
	public int id;
	public int cost;
	public int population;
	public int income;
	public int hp;
	public int armorTypeID;//铠甲类型id
	public int armor; //护甲
	public float moveSpeed; //移动速度
	public int damage1;//主武器伤害
	public int damage2;//副武器伤害
	public float range;//射程
	public float weaponSpeed;//武器速度
	public int ss; //子弹样式
	public string wss;//武器特效
}
