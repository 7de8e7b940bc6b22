/*
 * A battle unit that targets the nearest living enemy, walks until the enemy is inside a
 * rectangular fire range, attacks on a weapon cooldown and pushes apart from allies. OnEnable
 * reads photonId and position from instantiation data, registers with DFE and joins flagList.
 * attack only records the target and damage and starts the animation. The animation event applies
 * the hit later, either directly (melee) or by spawning an Attack prefab named by wss. Damage is
 * applied only on the master client, and die is broadcast buffered from there.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class Troop : deEntity
{	
	public int position;
	public int photonId;
	public int id;
	public int armor;
	public int armorTypeID;
	public string wss;
	public int population;
	
	/// <summary>
	/// flagList is this unit's own side, used for collision and left on death. targetList holds the
	/// enemies that findTarget scans.
	/// </summary>
	public List<Troop> flagList;
	public List<Troop> targetList;
	
	public Troop target;
	/// <summary>
	/// Seconds left in the current attack; while positive the unit neither retargets nor moves.
	/// </summary>
	private float lockTime;
	
	private bool isBoss;
	
	public float moveSpeed = 0.008f;
	public float weaponSpeed = 1f;
	public int damage1 = 5;
	public int damage2 = 4;
	
	public float hp = 20;
	public float maxHp = 20;
	
	public float fireRangeX = 1.28f;
	public float fireRangeY = 0.4f;
	
	private float spacing = 0.19f;
	/// <summary>
	/// Must stay equal to spacing squared (0.19 × 0.19), because Collision compares it with squared
	/// distance.
	/// </summary>
	private float spacingSquared = 0.0361f;
	
	tk2dSprite shadow;
	
	private Troop willTarget;
	/// <summary>
	/// Fixed when the attack starts, so the hit applied by the animation event uses the damage
	/// computed at that moment.
	/// </summary>
	private int willDamage;
	
	public bool isLive = false;
	
	void Awake () {
		anim = GetComponent<tk2dSpriteAnimator>();
		sprite = GetComponent<tk2dSprite>();
		shadow = gameObject.GetComponentInChildrenAtIndex<tk2dSprite>(0);
		anim.AnimationEventTriggered += AnimationEventDelegate;
		// Boss units skip their own collision push, and other units' Collision ignores them.
		isBoss = id == 16?true:false;
	}

	void OnEnable()
	{
		alpha = 1;
		
		// Slot 0 is photonId and slot 1 is position; a shorter array leaves the remaining fields
		// as they were.
		if(photonView.instantiationData != null)
		{
			if(photonView.instantiationData.Length > 0) {
				photonId = (int)photonView.instantiationData[0];
			}
			
			if(photonView.instantiationData.Length > 1) {
				position = (int)photonView.instantiationData[1];
			}
		}
		
		if(DFE.instance != null)
		{
		DFE.instance.EntityBorn(this);
		}
		flagList.Add(this);
		shadow.color = new Color(0,0,0,1);
		isLive = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(!DFE.instance.gameRunning) return;
		if(hp == 0) return;
		
		if(lockTime>0) {
			lockTime -= Time.deltaTime;
			
			// When the cooldown runs out, the unit attacks the same target again without
			// rescanning if it is still alive. Otherwise the next frame rescans.
			if(lockTime<0 && target != null && target.hp>0) {
				tryAttack(target);
			}
		}else{
			findTarget();
			if(target != null) {
				tryAttack(target);
			}else{
				play("idle");
			}
		}
	}
	
	void findTarget()
	{
		target = null;
		float minDis = float.PositiveInfinity;
		float nx = 0f;
		float ny = 0f;
		float dis = 1f;
		Troop f;
		int v = targetList.Count;
		while(v-- > 0)
		{
			f = targetList[v];
			if(f.hp>0)
			{
				nx = f.x - this.x;
				ny = f.y - this.y;
				// Vertical distance is weighted by 8. For example, a foe at dx 1, dy 0.5 scores 3
				// and loses to one at dx 1.6, dy 0 scoring 2.56, even though the first is nearer.
				dis = nx*nx+ny*ny*8;
				
				if(dis<minDis)
				{
					minDis = dis;
					target = f;
				}
			}
		}
	}
	
	void faceTarget()
	{
		float nx = target.x - this.x;
		faceDirection = nx>0?-1:1;
	}
	
	void tryAttack(Troop target)
	{
		// Distance to the point at fire range on this unit's side of the target. For example, x 0,
		// target.x 1 and fireRangeX 1.28 give dx -0.28, which counts as in range. The unit attacks
		// only when both axes are in range and otherwise moves.
		float dx = (target.x>x?target.x - fireRangeX:target.x + fireRangeX)-x;
		float dy = (target.y>y?target.y - fireRangeY:target.y + fireRangeY)-y;
		
		if((target.x>x)?dx<=0:dx>=0){
			if((target.y>y)?dy<=0:dy>=0){
				attack(target);
			}else{
				move(target);
			}
		}else{
			move(target);
		}
		faceTarget();
	}
	
	void move(Troop target)
	{
		play("run");
		Vector2 adv = new Vector2(target.x - x, target.y - y);
		adv.Normalize();
		x += adv.x * moveSpeed * Time.deltaTime;
		y += adv.y * moveSpeed * Time.deltaTime;
		if(!isBoss){
		Collision();}
	}
	
	void attack(Troop target)
	{
		lockTime = weaponSpeed;
		willTarget = target;
		// armorTypeID 0 takes damage1, any other type takes damage2, each minus armor; damage1 5
		// against armor 2 gives 3.
		willDamage = willTarget.armorTypeID == 0 ? damage1-willTarget.armor:damage2-willTarget.armor;
		anim.PlayFrom("attack", 0.001f);
		// Melee units (empty wss) play a random cry, each with a 5% chance.
		if(wss == string.Empty)
		{
			float v = UnityEngine.Random.value;
			if(v > 0.95)
			{
				SoundManager.PlaySFX("cha");
			}
			if(v < 0.05)
			{
				SoundManager.PlaySFX("da");
			}
		}
	}

	void AnimationEventDelegate(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip, int frame)
	{
		if(wss == string.Empty)
		{
			melee();
		}
		else
		{
			fire();
		}
	}
	
	void melee()
	{
		willTarget.hurt(willDamage);
		// Only a hit that leaves a still-live victim at 0 hp calls die, and die clears isLive so
		// later hits do not repeat it.
		if(willTarget.isLive && willTarget.hp == 0)
		{
			willTarget.faceDirection = -faceDirection;
			willTarget.die();
		}
		willTarget = null;
	}
	
	void fire()
	{
		var attack = GameObjectPool.Instantiate<Attack>("Prefabs/"+wss,DFE.instance.transform, new Vector3(1000,1000));
		attack.InitAttack(this,willTarget,willDamage);
		willTarget = null;
	}
	
	public void hurt(int damage)
	{
		// Damage applies only on the master; other clients learn of the death through the die RPC.
		// Values under 0.01 snap to 0 so the exact hp == 0 checks hold.
		if(!BattleNet.isMasterClient)
			return;
		if(hp > 0)
		{
			hp -= damage;
			if(hp <= 0.01f)
			{
				hp = 0;
			}
		}	
	}
	
	[PunRPC]
	public void die()
	{
		if(BattleNet.isMasterClient)
		{
			// The buffered send means clients that join later also replay the death.
			photonView.RPC("die",PhotonTargets.OthersBuffered);
		}
		
		hp = 0;
		isLive = false;
		play("dead");
		SoundManager.PlaySFX("die");
		shadow.color = new Color(0,0,0,0);
		// Leaving flagList removes the unit from allies' collision checks.
		flagList.Remove(this);
		gameObject.AddComponent<Die>();
		DFE.instance.EntityDie(this);
	}
	
	void Collision()
	{
		var a = this;
		Troop b;
		float dx;
		float dy;
		float dis;
		float deep,ox,oy;
		int v = flagList.Count;
		while(v-- > 0)
		{
			b = flagList[v];
			if(b.isBoss) continue;
			if(a != b)
			{
				dx = a.x - b.x;
				dy = a.y - b.y;
				dis = dx * dx + dy * dy;
				// Overlap is when units are closer than spacing, and deep is half the overlap: at
				// distance 0.1, deep is 0.045. If the other unit is mid-attack this one takes the
				// whole push; otherwise each moves half, 0.0225.
				if(dis < spacingSquared)
				{
					dis = Mathf.Sqrt(dis);
					deep = (spacing - dis) * 0.5f;
					// Troops on the same point are pushed apart along x.
					if(dis == 0) dx = dis = 1;
					dx = dx/dis*deep;
					dy = dy/dis*deep;
					ox = dx*0.5f;
					oy = dy*0.5f;
					if(b.lockTime>0)
					{
						a.x += dx;
						a.y += dy;
					}
					else
					{
						a.x += ox;
						a.y += oy;
						
						b.x += -ox;
						b.y += -oy;
					}
				}
			}
		}
	}
}
