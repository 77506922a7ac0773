/*
 * Runs a fight of up to three own warriors against one boss. Start moves the main camera to a
 * fixed pose, builds three slots at the spawn points and fills them from the queue. It then
 * records the boss's starting hp and hands itself and the boss to the fight panel. Each frame
 * until the fight ends, it refills slots, sends idle living warriors at the boss, then checks for
 * a result. Once the result is set, the finished flag stops that loop, and a coroutine disables
 * the component three seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ControllerFriendBoss : MonoBehaviour 
{
	public FriendBossCreature boss;
	public Transform[] selfSpawnPoints;
	public Transform cameraStartPos;
	public float bossOriginHp { get { return bossStartHp; } }
	
	[HideInInspector] public List<WarriorCard> selfWarriorsInQueue = new List<WarriorCard>();
	[HideInInspector] public List<WarriorCard> selfWarriorsAll = new List<WarriorCard>();
	
	public bool finished { get { return _finished; } }
	private Camera gameCamera;
	private bool _finished = false;
	private float bossStartHp = 0f;
	
	/// <summary>
	/// There are three slots, and InitWarriorSlots reads selfSpawnPoints by the same index, so that
	/// array needs at least three entries.
	/// </summary>
	[HideInInspector]
	public WarriorSlot[] selfWarriors = new WarriorSlot[3];
	
	// Use this for initialization
	void Start () 
	{
		gameCamera = Camera.main;
		gameCamera.transform.position = cameraStartPos.position;
		gameCamera.transform.rotation = cameraStartPos.rotation;
		
		InitWarriorSlots();
		TrySpawnWarriors();
		
		bossStartHp = boss.hp;
		
		UIUtility.ShowPanel("FriendBossFightPanel");
		FriendBossFightPanel.controller = this;
		FriendBossFightPanel.boss = boss;
	}
	
	void OnDestroy()
	{
		UIUtility.HidePanel("FriendBossFightPanel");
	}
	
	void InitWarriorSlots()
	{
		for(int i = 0; i < selfWarriors.Length; ++i)
		{
			selfWarriors[i] = new WarriorSlot()
			{
				defaultPos = selfSpawnPoints[i].position,
				defaultRotation = selfSpawnPoints[i].rotation,
				onSpawned = (warrior) => 
				{
					warrior.GetWarriorController().ReplaceSpellCastRule<WarriorFriendBossAutoSpellRule>();
					warrior.team = 0;
					warrior.friendlyHpBar = true;
					warrior.specialEffectTarget.enableCameraVibration = true;
					SpellFilter filter = warrior.spellFilter;
					if(filter != null && filter.prologueSpell != null)
						warrior.GetWarriorController().SetSpell(filter.prologueSpell, null, false, false);
				},
			};
		}
	}
	
	public Warrior[] GetSelfWarriors()
	{
		// Entries are null for slots with no current warrior.
		Warrior[] warriors = new Warrior[selfWarriors.Length];
		for(int i = 0; i < selfWarriors.Length; ++i)
			warriors[i] = selfWarriors[i].curWarrior;
		return warriors;
	}
	
	void TrySpawnWarriors()
	{
		foreach(var slot in selfWarriors)
			slot.TrySpawnNext(selfWarriorsInQueue);
	}
	
	void CheckFinish()
	{
		if(_finished) return;
		
		bool selfDead = true;
		foreach(var slot in selfWarriors)
		{
			if(!slot.IsDeadSlot(selfWarriorsInQueue))
			{
				selfDead = false;
				break;
			}
		}
		
		if(selfDead)
		{
			_finished = true;
			// Damage on a loss is what the boss lost, floored at zero: a boss that starts at 1000
			// hp and ends at 400 reports 600, and a boss healed above its start reports 0.
			StartCoroutine(NotifyEndLevel(false, Mathf.Max(0f, bossStartHp - boss.hp)));
		}
		
		// A frame where both sides fall ends in the loss above only.
		else if(boss.isDead)
		{			
			foreach(var slot in selfWarriors)
			{
				if(slot.curWarrior != null && !slot.curWarrior.isDead)
				{
					slot.curWarrior.InterruptCurrentSpell();
					slot.curWarrior.Stop();
					// Pointing each survivor at its own position keeps it standing, since Update
					// issues no more targets once finished is set.
					slot.curWarrior.GetWarriorController().SetDestPoint(slot.curWarrior.transform.position, false);
				}
			}
			
			_finished = true;
			StartCoroutine(NotifyEndLevel(true, bossStartHp));
		}
	
	}
	
	IEnumerator NotifyEndLevel(bool win, float totalDamage)
	{
		yield return new WaitForSeconds(3f);
		enabled = false;
	}
	
	
	void UpdateTargets()
	{
		foreach(var slot in selfWarriors)
		{
			if(slot.curWarrior != null && 
				!slot.curWarrior.isDead && 
				!slot.curWarrior.isSpellProcessing)
			{
				slot.curWarrior.GetWarriorController().SetDestPoint(boss.transform.position, false);
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(finished)
			return;
		// Refilling runs before targeting, so a warrior spawned this frame is sent at the boss at
		// once, and the result check sees this frame's slots.
		TrySpawnWarriors();
		UpdateTargets();
		CheckFinish();
	}
	
}
