/*
 * Runs a guided stage in which the player controls one hero at a time from the self team. Start
 * collects the non-null cards of every self team and loads each hero asynchronously into a parked
 * entry of listSelfWarriorTeam. It may play an opening action, then puts the index 0 hero at the
 * spawn point, starts searching for the first creature and the boss, and shows the fight panels.
 * Update keeps the camera on the active warrior and drives the auto-objective manager. The switch
 * methods swap the active warrior and record the incoming and outgoing cards in the first two
 * entries of the first self team.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControllerGuideStage : MonoBehaviour {

	#region Properties

	/// <summary>
	/// Set by InitCreatures to a creature whose AutoObjective priority is 0.
	/// </summary>
	public Creature firstCreature { get; private set; }
	/// <summary>
	/// Set by LoadBoss from the priority that bossLoader names, or by PlayBossEscape from a
	/// creature flagged IsBoss.
	/// </summary>
	public Creature boss { get; private set; }

	#endregion

	#region Fields

	/// <summary>
	/// The controlled hero is placed here by SwitchWarrior, and the camera starts here; it is also
	/// the fallback load point when no warrior is active.
	/// </summary>
	public Transform   warriorSpawnPoint;
	public Transform   warriorNextSpawnPoint;
	public Teleporter  teleporter;
	public CreatureLoader bossLoader;

	private Camera gameCamera;

	private LookTargetCamera _cameraController;

	public List<WarriorCard> attendingWarriors = new List<WarriorCard>();


	/// <summary>
	/// Set before a card-based asynchronous load and cleared in its callback; while it is set,
	/// further card-based switches return false without loading.
	/// </summary>
	private bool isWarriorSwitching = false;
	private ControllerUtility.WarriorControlState warriorControlState;
	private AutoObjectiveManager autoObjectiveMgr;
	private float interruptAutoObjectiveTimer = 0;
	private bool isSecondHeroTrigger = false;
	private bool isBossEscapeTrigger = false;
	#endregion

	#region Properties

	public LookTargetCamera cameraController
	{
		get { return _cameraController; }
		set { _cameraController = value; }
	}

	public AutoObjectiveManager AutoObjectiveMgr
	{
		get { return autoObjectiveMgr; }
	}
	#endregion

	#region Monobehaviour

	// Use this for initialization
	void Awake () {
		// Registered in Awake so the static reference is available to other objects' Start, and
		// cleared again in OnDestroy.
		LevelGuideStage.controller = this;
		autoObjectiveMgr = new AutoObjectiveManager ();
	}

	void OnDestroy ()
	{
		LevelGuideStage.controller = null;
	}

	void BuildWarriorAttending ()
	{
		// Flattens every self team's cards in order and skips null entries: teams [A, null] and
		// [B] give [A, B].
		attendingWarriors.Clear ();

		if (FightMgr.Instance.listSelfTeam == null)
			return;

		for (int i = 0; i < FightMgr.Instance.listSelfTeam.Count; ++i) {
			foreach (var warriorCard in FightMgr.Instance.listSelfTeam[i].warriors) {
				if (warriorCard == null)
					continue;
				
				attendingWarriors.Add (warriorCard);
				LevelLoader.Instance.CurLevel.GetWarriorCombatData (warriorCard, 1.0f);
			}
		}

	}

	public void OnTrigger1Finished()
	{
		// Index 1 is the second hero spawned by Start; it returns from its parked position at the
		// next spawn point and takes control.
		SwitchNextWarrior (FightMgr.Instance.listSelfWarriorTeam [1]);
		PveFightBottomPanel.instance.OnActiveWarriorChange ();
		PveFightBottomPanel.instance.DodgeBtn.SetLock (true);
	}

	void PlayBossEscape()
	{
		FightMgr.pause = true;
		FightMgr.autoObjectiveWorking = false;
		Creature[] creatures = FindObjectsOfType<Creature> ();
		foreach(var c in creatures)
		{
			if (c.IsBoss) {
				// The last creature flagged IsBoss is kept; with none flagged, boss keeps any
				// value LoadBoss set.
				boss = c;
			}
		}
		if (boss != null) {
			// A transition time of 0 starts the escape clip at once; the boss object is destroyed
			// three seconds later.
			boss.animator.CrossFade ("Escape", 0);
			boss.ExecuteAfter (() => {
				Destroy (boss.gameObject);
				 
			} ,3f);
		}
	}

	void EnterLogin ()
	{
		if (LevelGuideStage.current != null && LevelGuideStage.current.onEndEvent != null)
			LevelGuideStage.current.onEndEvent ();
		// Update clears this flag every frame while a warrior is active, so it is set back here
		// when the stage ends.
		if (PveFightBottomPanel.instance != null)
			PveFightBottomPanel.instance.isUpdateHelpBtns = true;
	}

	IEnumerator Start ()
	{
		// Waits a single frame when no main player exists yet; it does not loop.
		if (Player.mainPlayer == null)
			yield return null;

		gameCamera = Camera.main;

		cameraController = gameCamera.GetComponent<LookTargetCamera> ();

		// Reuses the camera's LookTargetCamera or adds one, then snaps it to the spawn point.
		if (cameraController == null)
			cameraController = gameCamera.gameObject.AddComponent<LookTargetCamera> ();

		cameraController.UpdateTargetPosImmediate (warriorSpawnPoint.position);

		if (teleporter != null) {
			teleporter.onEnter2OtherLevel = delegate {
				LevelGuideStage.current.TeleportNextLevel ();
			};
		}

		BuildWarriorAttending ();

		// The stage needs at least two heroes; with fewer, setup stops here and this coroutine
		// makes no warrior active, so Update keeps returning early.
		if (attendingWarriors.Count < 2) {
			Debug.LogError ("GuideJsonData is Error");
			yield break;
		}
		for(int i = 0; i < attendingWarriors.Count; ++i) 
		{
			// A null placeholder is added first so index i exists when Spawn's asynchronous
			// callback writes the loaded warrior into it.
			FightMgr.Instance.listSelfWarriorTeam.Add (null);
			Spawn (attendingWarriors [i], FightMgr.Instance.listSelfWarriorTeam, i);
		}

		var CmpStartTrigger = this.gameObject.GetComponent<TriggerOnLevelStart> ();
		if (CmpStartTrigger != null) {
			CmpStartTrigger.OnLevelStart ();
			// The flag is raised here, and the coroutine waits the trigger's delay, then polls
			// each frame until other code clears it.
			GameMode.isActionPlay = true;
			yield return new WaitForSeconds (CmpStartTrigger.delayDoAction);
			while (GameMode.isActionPlay) {
				yield return null;
			}
	
		}
		// With no opening action the hero at index 0 may still be loading; control waits for it.
		while (FightMgr.Instance.listSelfWarriorTeam [0] == null)
			yield return null;
		SwitchWarrior (FightMgr.Instance.listSelfWarriorTeam [0]);
		// SwitchWarrior with a Warrior leaves isControlled untouched, so control is granted here.
		FightMgr.Instance.listSelfWarriorTeam[0].isControlled = true;

		StartCoroutine (InitCreatures ());
		StartCoroutine (LoadBoss ());
		while (FightMgr.Instance.activeWarrior == null)
			yield return null;
		FightMgr.autoObjectiveWorking = false;

		PveFightBottomPanel.Show (() => {
			return enabled;
		}, () => {
			return FightMgr.Instance.activeWarrior;
		},(bool v)=>{
			FightMgr.autoObjectiveWorking = v;
		},
		() =>{ 
			return FightMgr.autoObjectiveWorking;
		},true,true,false)
		;

		GuideStageFightPanel.Show ();
	}


	// Update is called once per frame
	void Update () {
		if (FightMgr.Instance.activeWarrior == null)
			return;

		if (PveFightBottomPanel.instance != null)
			PveFightBottomPanel.instance.isUpdateHelpBtns = false;

		// move camera towards active warrior
		cameraController.targetPosition = FightMgr.Instance.activeWarrior.transform.position;

		// The last argument is true only while interruptAutoObjectiveTimer is positive.
		autoObjectiveMgr.UpdateWarriorAutoObjective (FightMgr.Instance.activeWarrior, FightMgr.autoObjectiveWorking, interruptAutoObjectiveTimer > 0);
	}
	#endregion
	#region Public Methods
	public bool SwitchNextWarrior (WarriorCard warriorCard)
	{
		if (warriorCard == null || isWarriorSwitching)
			return false;

		// The new hero loads at the next spawn point with the current active warrior's facing, so
		// a warrior must already be active when this is called.
		Vector3 pos = warriorNextSpawnPoint.position;
		Quaternion rot = FightMgr.Instance.activeWarrior.transform.rotation;
		isWarriorSwitching = true;

		WarriorLoader.LoadWarriorAsync (warriorCard, pos, rot, (warrior) => {
			warrior.BindCombatData (LevelLoader.Instance.CurLevel.GetWarriorCombatData (warriorCard, 1.0f));
			if (FightMgr.Instance.activeWarrior != null) {
				FightMgr.Instance.activeWarrior.MoveFarAway ();
				FightMgr.Instance.listSelfTeam [0].warriors [0] = warriorCard;
				// Cards are recorded as incoming in entry 0 and outgoing in entry 1: switching
				// from A to B leaves [B, A].
				FightMgr.Instance.listSelfTeam [0].warriors [1] = FightMgr.Instance.activeWarrior.warriorCard;
	
			}

			FightMgr.Instance.activeWarrior.isControlled = false;
			FightMgr.Instance.activeWarrior = warrior;
			FightMgr.Instance.activeWarrior.isControlled = true;
			KofJoystickEvent.OnWarriorLoaded (warrior);

				if (PveFightBottomPanel.instance != null) {
					PveFightBottomPanel.instance.OnActiveWarriorChange ();
				}

			if(attendingWarriors.IndexOf(warriorCard) == 0)
				KofJoystickEvent.SetVisible (false);
			FightMgr.Instance.AddSelfWarrior(warrior);
			warrior.EnablePassiveSpells ();
			warrior.friendlyHpBar = true;
			warrior.team = 0;
			isWarriorSwitching = false;
		});

		// True means the load was started, not that the switch has happened; the swap occurs in
		// the callback.
		return true;
	}

	public void Spawn (WarriorCard card, List<Warrior> warriorList, int nIndex)
	{
		if (card == null)
			return;
		
		// With an active warrior, the load point lies on a half circle of radius 1 around it;
		// angle is in [0, π], so the z offset is never negative, e.g. π/2 gives (0, 0, 1).
		float angle = Random.Range (0f, Mathf.PI);
		float dist = 1.0f; // spawn nearby
		Vector3 pos = FightMgr.Instance.activeWarrior != null ? 
			FightMgr.Instance.activeWarrior.transform.position + new Vector3 (Mathf.Cos (angle) * dist, 0, Mathf.Sin (angle) * dist) 
			: warriorSpawnPoint.position;
		Quaternion rot = FightMgr.Instance.activeWarrior != null ? FightMgr.Instance.activeWarrior.transform.rotation : warriorSpawnPoint.rotation;
		
		WarriorLoader.LoadWarriorAsync (card, pos, rot, (warrior) => {
			warrior.BindCombatData (LevelLoader.Instance.CurLevel.GetWarriorCombatData (card, 1.0f));
			warrior.EnablePassiveSpells ();
		
			// A warrior already in this entry is destroyed immediately and replaced.
			if (warriorList [nIndex] != null)
				DestroyImmediate (warriorList [nIndex].gameObject);
			FightMgr.Instance.AddSelfWarrior(warrior);
			warrior.EnablePassiveSpells ();
			warrior.friendlyHpBar = true;
			// Loaded heroes stay parked far away until a switch method restores them.
			warrior.MoveFarAway ();
			warrior.team = 0;
			warriorList [nIndex] = warrior;
			
		});	
	}
	public bool SwitchWarrior (Warrior warrior)
	{
		if (warrior == null)
			return false;

		// Restores an already loaded, parked warrior at the main spawn point, and the previous
		// active warrior is parked in its place.
		warrior.RestoreFormFarAway (warriorSpawnPoint.position, warriorSpawnPoint.rotation);

		if (FightMgr.Instance.activeWarrior != null) {
			FightMgr.Instance.activeWarrior.MoveFarAway ();
			FightMgr.Instance.listSelfTeam [0].warriors [0] = warrior.warriorCard;
			FightMgr.Instance.listSelfTeam [0].warriors [1] = FightMgr.Instance.activeWarrior.warriorCard;
		}
		

		FightMgr.Instance.activeWarrior = warrior;
		KofJoystickEvent.OnWarriorLoaded (warrior);

			if (PveFightBottomPanel.instance != null) {
				PveFightBottomPanel.instance.OnActiveWarriorChange ();
			}

		return true;
	}

	public bool SwitchNextWarrior (Warrior warrior)
	{
		if (warrior == null)
			return false;

		// Works like SwitchWarrior with a Warrior, but at the next spawn point, and control passes
		// from the old warrior to the new one.
		warrior.RestoreFormFarAway (warriorNextSpawnPoint.position, warriorNextSpawnPoint.rotation);

		if (FightMgr.Instance.activeWarrior != null) {
			FightMgr.Instance.activeWarrior.MoveFarAway ();
			FightMgr.Instance.activeWarrior.isControlled = false;
			FightMgr.Instance.listSelfTeam [0].warriors [0] = warrior.warriorCard;
			FightMgr.Instance.listSelfTeam [0].warriors [1] = FightMgr.Instance.activeWarrior.warriorCard;
		}
		

		FightMgr.Instance.activeWarrior = warrior;
		FightMgr.Instance.activeWarrior.isControlled = true;
		KofJoystickEvent.OnWarriorLoaded (warrior);
			if (PveFightBottomPanel.instance != null) {
				PveFightBottomPanel.instance.OnActiveWarriorChange ();
			}

		return true;
	}

	public bool SwitchWarrior (WarriorCard warriorCard)
	{
		if (warriorCard == null || isWarriorSwitching)
			return false;
		
		// Picks the load point the same way Spawn does; unlike SwitchNextWarrior with a card, the
		// callback leaves isControlled unchanged.
		float angle = Random.Range (0f, Mathf.PI);
		float dist = 1.0f; // spawn nearby
		Vector3 pos = FightMgr.Instance.activeWarrior != null ? 
			FightMgr.Instance.activeWarrior.transform.position + new Vector3 (Mathf.Cos (angle) * dist, 0, Mathf.Sin (angle) * dist) 
			: warriorSpawnPoint.position;
		Quaternion rot = FightMgr.Instance.activeWarrior != null ? FightMgr.Instance.activeWarrior.transform.rotation : warriorSpawnPoint.rotation;
		isWarriorSwitching = true;
		
		WarriorLoader.LoadWarriorAsync (warriorCard, pos, rot, (warrior) => {
			warrior.BindCombatData (LevelLoader.Instance.CurLevel.GetWarriorCombatData (warriorCard, 1.0f));
			if (FightMgr.Instance.activeWarrior != null) {
				FightMgr.Instance.activeWarrior.MoveFarAway ();
				FightMgr.Instance.listSelfTeam [0].warriors [0] = warriorCard;
				FightMgr.Instance.listSelfTeam [0].warriors [1] = FightMgr.Instance.activeWarrior.warriorCard;
	
			}
			
			FightMgr.Instance.activeWarrior = warrior;
			KofJoystickEvent.OnWarriorLoaded (warrior);
				if (PveFightBottomPanel.instance != null) {
					PveFightBottomPanel.instance.OnActiveWarriorChange ();
				}
			
			if(attendingWarriors.IndexOf(warriorCard) == 0)
				KofJoystickEvent.SetVisible (false);
			FightMgr.Instance.AddSelfWarrior(warrior);
			warrior.EnablePassiveSpells ();
			warrior.friendlyHpBar = true;
			warrior.team = 0;
			isWarriorSwitching = false;
		});
			
		return true;
	}
	
	public IEnumerator InitCreatures ()
	{
		// Polls every frame until a match is found; with several priority-0 creatures, the last
		// one found in the search is kept.
		while (firstCreature == null) {
			Creature[] creatures = GameObject.FindObjectsOfType<Creature> ();
			foreach (var c in creatures) {
				if (c.GetComponent<AutoObjective> () != null && c.GetComponent<AutoObjective> ().priority == 0)
					firstCreature = c.gameObject.GetComponent<Creature> ();
			}

			yield return null;
		}
	}

	public IEnumerator LoadBoss ()
	{
		if (bossLoader == null)
			yield break;
		// The target priority is read from the loader before its object is activated. Each frame,
		// the search then looks for a creature with that AutoObjective priority and sets its
		// NormalCreatureAI agroRadius to 5000.
		int id = bossLoader.autoObjectivePri;
		bossLoader.gameObject.SetActive (true);
		while (boss == null) {
			Creature[] creatures = GameObject.FindObjectsOfType<Creature> ();
			foreach (var c in creatures) {
				if (c.GetComponent<AutoObjective> () != null && c.GetComponent<AutoObjective> ().priority == id) {
					boss = c.gameObject.GetComponent<Creature> ();
					c.GetComponent<NormalCreatureAI> ().agroRadius = 5000;
				}
			}
				
			yield return null;

		}
	}
}
	#endregion
