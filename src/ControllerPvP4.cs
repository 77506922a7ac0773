/*
 * Runs a timed team-versus-team arena fight as a Unity component. Start builds the self and enemy
 * card lists from FightMgr's teams. A coroutine then loads every card asynchronously and keeps
 * FightMgr paused until every slot is filled and an active warrior exists. Each frame, Update
 * counts down leftSecs, replaces a dead active warrior, assigns targets, checks whether either
 * side is wiped out, moves the camera and calls FightMgr.Run. When the fight ends, SetFinishState
 * reports the result to Lua, and OnGameOver (loss or timeout) or FinishStage (win) ends the
 * LevelTournament.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControllerPvP4 : MonoBehaviour
{
	/// <summary>
	/// Shared by every instance; BuildWarriorAttending uses it to sort only the first three cards
	/// of each queue.
	/// </summary>
	private static WarriorCardActionValueComparer actionValueComparer = new WarriorCardActionValueComparer();

	[HideInInspector]
	public List<WarriorCard> selfWarriorsInQueue = new List<WarriorCard>();

	[HideInInspector]
	public List<WarriorCard> enemyWarriorsInQueue = new List<WarriorCard>();

	[HideInInspector]
	public List<WarriorCard> selfWarriorsAll = new List<WarriorCard>();

	[HideInInspector]
	public List<WarriorCard> enemyWarriorsAll = new List<WarriorCard>();

	public static ControllerPvP4 Instance { get; protected set; }

	public Transform[] selfSpawnPoints;

	public Transform[] enemySpawnPoints;

	public Transform cameraStartPoint;

	public Transform cameraStopPoint;

	public bool manualUltimateSpell;

	private Camera gameCamera;

	[HideInInspector]
	public float leftSecs = 120.0f;

	private float startTime;

	private bool started;

	private bool finished;

	/// <summary>
	/// How many seconds Update keeps running after the fight is finished before it disables this
	/// component.
	/// </summary>
	private float finishDelay = 2.0f;

	/// <summary>
	/// Wait between all warriors being loaded and the UI appearing, at which point the timer
	/// starts.
	/// </summary>
	private float startDelay = 1.5f;

	private bool finishNotified;

	private bool isWinner;

	private float combatTime;

	private LookTargetCamera _cameraController;

	public LookTargetCamera cameraController
	{
		get
		{
			return this._cameraController;
		}
	}

	/// <summary>
	/// Indexed like enemyWarriorsAll. Each slot stays null until the async loader fills it, and
	/// AllReady relies on that.
	/// </summary>
	public List<Warrior> enemyWarriors = new List<Warrior>();

	/// <summary>
	/// PlaySpawnWarrior adds one zero entry per enemy card, so this list stays the same length as
	/// enemyWarriors.
	/// </summary>
	public List<int> enemySwitchTimes = new List<int>();

	private CTimer tEnemyHelperSkillCheck = new CTimer();

	/// <summary>
	/// Disables any existing LookTargetCamera until Start has placed the camera at cameraStartPoint
	/// and enabled it again.
	/// </summary>
	private void Awake()
	{
		this.gameCamera = Camera.main;
		this._cameraController = this.gameCamera.GetComponent<LookTargetCamera>();
		if (this._cameraController != null)
		{
			this._cameraController.enabled = false;
		}
	}

	private void Start()
	{
		GameMode.fightMode = Fight_Mode.PVP;
		this.gameCamera.transform.position = this.cameraStartPoint.position;
		this.gameCamera.transform.rotation = this.cameraStartPoint.rotation;
		// Looks the component up again and adds one if it is missing, so _cameraController is
		// non-null for the fight; Update and FinishStage dereference it.
		this._cameraController = this.gameCamera.GetComponent<LookTargetCamera>();
		if (this._cameraController == null)
		{
			this._cameraController = this.gameCamera.gameObject.AddComponent<LookTargetCamera>();
		}
		else
		{
			this._cameraController.enabled = true;
		}
		this._cameraController.UpdateTargetPosImmediate(this.selfSpawnPoints[0].position);
		FightMgr.pause = false;
		// Must run before the coroutine, because PlaySpawnWarrior iterates over the
		// selfWarriorsAll and enemyWarriorsAll lists that this call fills.
		this.BuildWarriorAttending();
		base.StartCoroutine(this.PlaySpawnWarrior());
		this.tEnemyHelperSkillCheck.StartUp(8f);
		ControllerPvP4.Instance = this;
		KofJoystickEvent.isActionHide = true;
	}

	/// <summary>
	/// Pauses FightMgr, starts a load for every card, then yields each frame until all loads have
	/// landed. Only after that does it show the fight UI and unpause.
	/// </summary>
	private IEnumerator PlaySpawnWarrior()
	{
		FightMgr.pause = true;
		for (int i = 0; i < this.selfWarriorsAll.Count; i++)
		{
			// Slots are reserved with null first so the async loader can write into
			// vecWarrior[i] in any completion order; with more fighters than spawn points, the
			// extras share the last point.
			FightMgr.Instance.listSelfWarriorTeam.Add(null);
			if (i >= this.selfSpawnPoints.Length)
			{
				this.Spawn(this.selfWarriorsAll[i], i, FightMgr.Instance.listSelfWarriorTeam, this.selfSpawnPoints[this.selfSpawnPoints.Length - 1], true);
			}
			else
			{
				this.Spawn(this.selfWarriorsAll[i], i, FightMgr.Instance.listSelfWarriorTeam, this.selfSpawnPoints[i], true);
			}
		}
		for (int j = 0; j < this.enemyWarriorsAll.Count; j++)
		{
			this.enemyWarriors.Add(null);
			this.enemySwitchTimes.Add(0);
			if (j >= this.enemySpawnPoints.Length)
			{
				this.Spawn(this.enemyWarriorsAll[j], j, this.enemyWarriors, this.enemySpawnPoints[this.enemySpawnPoints.Length - 1], false);
			}
			else
			{
				this.Spawn(this.enemyWarriorsAll[j], j, this.enemyWarriors, this.enemySpawnPoints[j], false);
			}
		}
		// Only the self card at index 0 sets activeWarrior, so this wait also depends on that
		// particular load finishing.
		while (FightMgr.Instance.activeWarrior == null || !this.AllReady())
		{
			yield return null;
		}
		EffectCreator.CreateEffectAt(10000011, Vector3.zero, Vector3.zero, null, null);
		yield return new WaitForSeconds(this.startDelay);
		// The callbacks give the panel this component's enabled flag, the current active warrior,
		// and a setter for FightMgr.autoObjectiveWorking.
		PveFightBottomPanel.Show(() => this.enabled, () => FightMgr.Instance.activeWarrior, delegate(bool v)
		{
			FightMgr.autoObjectiveWorking = v;
		}, () => true, false, true, false);
		UIUtility.ShowPanel("CJYX2_PvpFightPanel");
		PvpFightPanel3.controller = this;
		// combatTime is measured from this moment, not from when the scene started.
		this.startTime = Time.time;
		this.started = true;
		FightMgr.pause = false;
		yield break;
	}

	/// <summary>
	/// Starts an async load. The callback configures the warrior and stores it in
	/// vecWarrior[nIndex], so the caller must already have added that slot. A null card returns at
	/// once and leaves the slot null.
	/// </summary>
	public void Spawn(WarriorCard card, int nIndex, List<Warrior> vecWarrior, Transform spawnTransform, bool bSelf)
	{
		if (card == null)
		{
			return;
		}
		WarriorLoader.LoadWarriorAsync(card, spawnTransform.position, spawnTransform.localRotation, delegate(Warrior warrior)
		{
			warrior.BindCombatData(LevelLoader.Instance.CurLevel.GetWarriorCombatData(card, 1f));
			warrior.EnablePassiveSpells();
			// Only the self warrior at index 0 becomes the active warrior, gets SlowMotionOnDead
			// and carries the main hero effect.
			if (nIndex == 0)
			{
				if (bSelf)
				{
					warrior.gameObject.AddMissingComponent<SlowMotionOnDead>().vibrate = "vibrate_09";
					FightMgr.Instance.activeWarrior = warrior;
					EffectCreator.CreateEffectAt(10002101, warrior.transform.position, Vector3.zero, delegate(GameObject eff)
					{
						eff.transform.AttachTo(warrior.transform, true);
						eff.transform.localScale = Vector3.one;
						FightMgr.Instance.ObjMainHeroEff = eff;
					}, null);
				}
			}
			if (bSelf)
			{
				EffectCreator.CreateEffectAt(10000003, warrior.transform.position, Vector3.zero, delegate(GameObject eff)
				{
					eff.transform.AttachTo(warrior.transform, true);
					eff.transform.localScale = Vector3.one;
				}, null);
				if (warrior.spellFilter != null && warrior.spellFilter.ultimateSpell && FightMgr.Instance.ultimateSpells != null)
				{
					FightMgr.Instance.ultimateSpells.Add(warrior.spellFilter.ultimateSpell);
				}
			}
			if (warrior.spellFilter != null && warrior.spellFilter.ultimateSpell)
			{
				// Every warrior's ultimate spell, on both sides, starts on the arena cooldown read
				// from Lua.
				warrior.spellFilter.ultimateSpell.SetCooldown(TemplateLuaData.GetConstFromLua("UltimateCDInArena"));
			}
			FightMgr.Instance.AddUnit(warrior.pid, warrior, false);
			if (LevelBase.IsMultiPlayerLevel() && !warrior.IsSelf())
			{
				warrior.SetMovementType(MovementTypes.NetNormal);
			}
			if (card.isCaptain)
			{
				warrior.EquipWeaponSoul();
			}
			warrior.EnablePassiveSpells();
			warrior.friendlyHpBar = true;
			// Self warriors get team 11+index and enemies 21+index. For example, the enemy at
			// nIndex 1 gets team 22, which GetTargetTeam maps back to 12.
			if (bSelf)
			{
				warrior.team = 11 + nIndex;
			}
			else
			{
				warrior.team = 21 + nIndex;
				FightMgr.Instance.listEnemyWarriorTeam.Add(warrior);
			}
			warrior.invincible = false;
			warrior.navAgent.enabled = true;
			// A warrior already sitting in the slot is destroyed before it is replaced, so each
			// slot owns one warrior object.
			if (vecWarrior[nIndex] != null)
			{
				UnityEngine.Object.DestroyImmediate(vecWarrior[nIndex].gameObject);
			}
			vecWarrior[nIndex] = warrior;
		});
	}

	private void OnDestroy()
	{
		UIUtility.HidePanel("PveFightBottomPanel");
		UIUtility.HidePanel("CJYX2_PvpFightPanel");
		ControllerPvP4.Instance = null;
	}

	/// <summary>
	/// Maps enemy team ids 21–25 to self ids 11–15; for example, 23 becomes 13. Any other value
	/// logs a warning and returns 0.
	/// </summary>
	private int GetTargetTeam(int targetteam)
	{
		for (int i = 0; i < 5; i++)
		{
			if (targetteam == 21 + i)
			{
				return 11 + i;
			}
		}
		Debug.LogWarning("GetTeamErr");
		return 0;
	}

	/// <summary>
	/// For each living warrior on both sides, gives its WarriorAutoPvpHandler the nearest enemy
	/// within 150 units. It does this only when the handler has no target or its target is dead.
	/// </summary>
	private void UpdatePvpTargetsInConfusion()
	{
		Action<List<Warrior>, List<Warrior>> action = delegate(List<Warrior> sourceTeam, List<Warrior> targetTeam)
		{
			foreach (Warrior warrior in sourceTeam)
			{
				if (!(warrior == null) && !warrior.isDead)
				{
					WarriorAutoPvpHandler warriorAutoPvpHandler = this.GetWarriorAutoPvpHandler(warrior);
					if (warriorAutoPvpHandler.target == null || warriorAutoPvpHandler.target.isDead)
					{
						warriorAutoPvpHandler.target = warrior.FindNearestEnemyWithFilter(150f, (GameUnit u) => true);
					}
				}
			}
		};
		action.Invoke(FightMgr.Instance.listSelfWarriorTeam, this.enemyWarriors);
		action.Invoke(this.enemyWarriors, FightMgr.Instance.listSelfWarriorTeam);
	}

	/// <summary>
	/// Pauses FightMgr at once; the level is reported and ended by the coroutine.
	/// </summary>
	public virtual void OnGameOver(bool IsCouldRevive, float Waiting = 1f)
	{
		FightMgr.pause = true;
		base.StartCoroutine(this.OnGameOverCoroutine(IsCouldRevive, Waiting));
	}

	/// <summary>
	/// Reports the result and ends the tournament level right away, turns on the gray effect, and
	/// pauses the level after Waiting seconds. On a level that is not a LevelTournament, only the
	/// gray effect happens.
	/// </summary>
	private IEnumerator OnGameOverCoroutine(bool IsCouldRevive, float Waiting)
	{
		LevelTournament level = LevelLoader.Instance.CurLevel as LevelTournament;
		if (level != null)
		{
			level.OnFinishCombat(this.isWinner, this.combatTime);
			level.End();
		}
		GrayEffect.SetEnable(true);
		yield return new WaitForSeconds(Waiting);
		if (level != null)
		{
			level.Pause();
		}
		yield break;
	}

	private void CheckFinish()
	{
		// A side counts as wiped out when every non-null slot is dead and not reviving. A list
		// that is empty or all null also counts as wiped out.
		Func<List<Warrior>, List<WarriorCard>, bool> func = delegate(List<Warrior> slots, List<WarriorCard> warriorQueue)
		{
			bool allDead = true;
			foreach (Warrior warrior in slots)
			{
				if (!(warrior == null))
				{
					if (!warrior.isDead || warrior.isRevive)
					{
						allDead = false;
						break;
					}
				}
			}
			return allDead;
		};
		// The self side is checked first, so if both sides are wiped out in the same frame, the
		// result is a loss.
		if (func.Invoke(FightMgr.Instance.listSelfWarriorTeam, this.selfWarriorsInQueue))
		{
			this.finished = true;
			this.isWinner = false;
			this.combatTime = Time.time - this.startTime;
		}
		else if (func.Invoke(this.enemyWarriors, this.enemyWarriorsInQueue))
		{
			this.finished = true;
			this.isWinner = true;
			this.combatTime = Time.time - this.startTime;
		}
	}

	/// <summary>
	/// Win sequence: waits until no action is playing, marks the game over, hides the joystick and
	/// focuses the camera on the active warrior. It then sets the system speed to 0.2 for 0.6 s and
	/// back to 1, waits 1 s more, and reports and ends the level.
	/// </summary>
	private IEnumerator FinishStage()
	{
		while (GameMode.isActionPlay)
		{
			yield return null;
		}
		FightMgr.IsGameOver = true;
		KofJoystickEvent.SetVisible(false);
		this._cameraController.IsBreakLimit = true;
		this._cameraController.UpdateTargetPosImmediate(FightMgr.Instance.activeWarrior.transform.position);
		PveFightBottomPanel.instance.OnKO();
		if (LevelScript.Instance != null)
		{
			CameraVibrationHelper.Vibrate(Camera.main, LevelScript.Instance.VibrateOnEnd, false, false);
		}
		GameSpeedMgr.SetSpeed(GameSpeedLayer.System, 0.2f);
		yield return new WaitForSeconds(0.6f);
		GameSpeedMgr.SetSpeed(GameSpeedLayer.System, 1f);
		yield return new WaitForSeconds(1f);
		LevelTournament level = LevelLoader.Instance.CurLevel as LevelTournament;
		if (level != null)
		{
			level.OnFinishCombat(this.isWinner, this.combatTime);
			level.End();
		}
		yield break;
	}

	/// <summary>
	/// Returns true only when neither slot list holds a null. Empty lists therefore return true.
	/// </summary>
	private bool AllReady()
	{
		foreach (Warrior warrior in FightMgr.Instance.listSelfWarriorTeam)
		{
			if (warrior == null)
			{
				return false;
			}
		}
		foreach (Warrior warrior in this.enemyWarriors)
		{
			if (warrior == null)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Does nothing until PlaySpawnWarrior sets started.
	/// </summary>
	private void Update()
	{
		if (!this.started)
		{
			return;
		}
		// For example, with leftSecs at 0.01 and deltaTime at 0.02, the value is clamped to 0 and
		// the fight ends as a loss on the next frame.
		if (this.leftSecs > 0f)
		{
			this.leftSecs -= Time.deltaTime;
			this.leftSecs = Mathf.Max(0f, this.leftSecs);
		}
		else if (this.leftSecs <= 0f && !this.finished)
		{
			this.finished = true;
			this.isWinner = false;
			this.combatTime = Time.time - this.startTime;
		}
		if (this.finished)
		{
			FightMgr.pause = true;
			// finishNotified makes the report and the end sequence run once, even though Update
			// keeps running until finishDelay runs out.
			if (!this.finishNotified)
			{
				this.SetFinishState();
				if (!this.isWinner)
				{
					this.OnGameOver(false, 1f);
				}
				else
				{
					LevelLoader.Instance.CurLevel.IsStart = false;
					base.StartCoroutine(this.FinishStage());
				}
				this.finishNotified = true;
			}
			// Disabling the component stops Update, and the bottom panel's enabled callback then
			// reads false.
			if (this.finishDelay > 0f)
			{
				this.finishDelay -= Time.deltaTime;
			}
			else
			{
				base.enabled = false;
			}
			return;
		}
		// A dead, non-reviving active warrior is replaced by the first living self warrior. If
		// there is none, it stays as is and CheckFinish ends the fight as a loss.
		if (FightMgr.Instance != null && FightMgr.Instance.activeWarrior != null && FightMgr.Instance.activeWarrior.isDead && !FightMgr.Instance.activeWarrior.isRevive)
		{
			foreach (Warrior warrior in FightMgr.Instance.listSelfWarriorTeam)
			{
				if (warrior != null && !warrior.isDead)
				{
					FightMgr.Instance.activeWarrior = warrior;
					break;
				}
			}
		}
		this.UpdatePvpTargetsInConfusion();
		this.CheckFinish();
		if (this._cameraController != null)
		{
			this._cameraController.targetPosition = FightMgr.Instance.activeWarrior.transform.position;
		}
		// FightMgr.Run is driven only from here, and only while the fight is running and not
		// finished.
		FightMgr.Instance.Run();
	}

	/// <summary>
	/// Collects the card entry and hp fraction of each non-null warrior on each side and passes
	/// them to Lua. For example, hp 300 of maxHp 1200 gives 0.25. The last argument says whether
	/// time ran out.
	/// </summary>
	public void SetFinishState()
	{
		List<int> selfIDs = new List<int>();
		List<float> selfHpPers = new List<float>();
		for (int i = 0; i < FightMgr.Instance.listSelfWarriorTeam.Count; i++)
		{
			Warrior warrior = FightMgr.Instance.listSelfWarriorTeam[i];
			if (warrior != null)
			{
				selfIDs.Add(warrior.warriorCard.entry);
				selfHpPers.Add(warrior.hp / warrior.maxHp);
			}
		}
		List<int> enemyIDs = new List<int>();
		List<float> enemyHpPers = new List<float>();
		for (int i = 0; i < this.enemyWarriors.Count; i++)
		{
			Warrior enemyWarrior = this.enemyWarriors[i];
			if (enemyWarrior != null)
			{
				enemyIDs.Add(enemyWarrior.warriorCard.entry);
				enemyHpPers.Add(enemyWarrior.hp / enemyWarrior.maxHp);
			}
		}
		LuaSystem.Instance().CacheCall("SetPvPFinishState", new object[]
		{
			this.isWinner,
			selfIDs.ToArray(),
			selfHpPers.ToArray(),
			enemyIDs.ToArray(),
			enemyHpPers.ToArray(),
			this.leftSecs <= 0f
		});
	}

	/// <summary>
	/// Flattens each team's warrior card arrays into the InQueue and All lists, skipping null
	/// cards. If the level is not a LevelTournament, it returns before the enemy lists are cleared.
	/// </summary>
	private void BuildWarriorAttending()
	{
		this.selfWarriorsInQueue.Clear();
		this.selfWarriorsAll.Clear();
		LevelTournament levelTournament = LevelLoader.Instance.CurLevel as LevelTournament;
		if (levelTournament == null)
		{
			return;
		}
		if (FightMgr.Instance.listSelfTeam != null)
		{
			for (int i = 0; i < FightMgr.Instance.listSelfTeam.Count; i++)
			{
				foreach (WarriorCard warriorCard in FightMgr.Instance.listSelfTeam[i].warriors)
				{
					if (warriorCard != null)
					{
						this.selfWarriorsInQueue.Add(warriorCard);
						this.selfWarriorsAll.Add(warriorCard);
						LevelLoader.Instance.CurLevel.GetWarriorCombatData(warriorCard, 1f);
					}
				}
			}
		}
		// Sorts only the first min(3, count) cards. With five cards, the cards at positions 3 and
		// 4 keep their order.
		this.selfWarriorsInQueue.Sort(0, Mathf.Min(3, this.selfWarriorsInQueue.Count), ControllerPvP4.actionValueComparer);
		this.enemyWarriorsInQueue.Clear();
		this.enemyWarriorsAll.Clear();
		if (FightMgr.Instance.listEnemyTeam != null)
		{
			for (int j = 0; j < FightMgr.Instance.listEnemyTeam.Count; j++)
			{
				foreach (WarriorCard warriorCard in FightMgr.Instance.listEnemyTeam[j].warriors)
				{
					if (warriorCard != null)
					{
						this.enemyWarriorsInQueue.Add(warriorCard);
						this.enemyWarriorsAll.Add(warriorCard);
						LevelLoader.Instance.CurLevel.GetWarriorCombatData(warriorCard, 1f);
					}
				}
			}
		}
		this.enemyWarriorsInQueue.Sort(0, Mathf.Min(3, this.enemyWarriorsInQueue.Count), ControllerPvP4.actionValueComparer);
	}

	/// <summary>
	/// Returns the warrior's handler, adding one the first time it is asked for.
	/// </summary>
	protected WarriorAutoPvpHandler GetWarriorAutoPvpHandler(Warrior warrior)
	{
		WarriorAutoPvpHandler warriorAutoPvpHandler = warrior.gameObject.GetComponent<WarriorAutoPvpHandler>();
		if (warriorAutoPvpHandler == null)
		{
			warriorAutoPvpHandler = warrior.gameObject.AddComponent<WarriorAutoPvpHandler>();
		}
		return warriorAutoPvpHandler;
	}

	/// <summary>
	/// Finds which side holds unit, checking the self side first. Returns whether any non-null
	/// warrior on that side has an hp fraction below percent. For example, with percent 0.3, a
	/// teammate at 200/1000 gives true. Returns false when unit is on neither side.
	/// </summary>
	public bool AnyUnitInTeamHealthBelow(GameUnit unit, float percent)
	{
		bool isBelowPercent = false;
		bool unitFound = false;
		foreach (Warrior warrior in FightMgr.Instance.listSelfWarriorTeam)
		{
			if (!(warrior == null))
			{
				if (unit == warrior)
				{
					unitFound = true;
				}
				if (warrior.hp / warrior.maxHp < percent)
				{
					isBelowPercent = true;
				}
			}
		}
		if (unitFound)
		{
			return isBelowPercent;
		}
		isBelowPercent = false;
		unitFound = false;
		foreach (Warrior warrior in this.enemyWarriors)
		{
			if (!(warrior == null))
			{
				if (unit == warrior)
				{
					unitFound = true;
				}
				if (warrior.hp / warrior.maxHp < percent)
				{
					isBelowPercent = true;
				}
			}
		}
		if (unitFound)
		{
			return isBelowPercent;
		}
		return false;
	}
}
