/*
 * Lets the player steer one of the level script's own warriors in a PvP fight. Start sets up the
 * follow camera and shows the fight panels, and hands the bottom panel live getters for the finish
 * state, the active warrior and the shared AI toggle. Each frame, Update passes joystick input to
 * the active warrior, keeps its AI paused while the player has recently given input, updates
 * target marking and moves the camera onto it. SwitchWarrior changes the active index and reports
 * the switch. InitFirstWarrior waits until a first warrior exists, then reports it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControllerPvP2 : MonoBehaviour {
	/// <summary>
	/// Static, so the AI toggle is shared by every instance and outlives this component.
	/// </summary>
	public static bool enableAIControl;

	public float distance = 10f;
	public Camera gameCamera;
	public LevelPvP2Script levelScript;
	public float yAngle;

	public int activeIndex {
		get {
			return _activeIndex;
		}
	}

	public Warrior activeWarrior {
		get {
			// Returns null when the index is out of range, for example before any warrior is in
			// the list.
			if ( _activeIndex >= 0 && _activeIndex < levelScript.selfWarriors.Count ){
				return levelScript.selfWarriors[ _activeIndex ];
			}
			return null;
		}
	}

	public List<Warrior> warriorsAttending {
		get { return levelScript.selfWarriors; }
	}

	private GameUnit markedTarget {
		get {
			return curMarkedTargetGetter == null ? null : curMarkedTargetGetter();
		}
		set {
			// Only a getter from MakeSafeRef is kept, and the getter reads markedTarget back.
			curMarkedTargetGetter = value == null ? null : value.MakeSafeRef(); ;
		}
	}

	LookTargetCamera cameraController;
	int _activeIndex;
	ControllerUtility.WarriorControlState warriorControlState;
	float interruptAIControlTimer;
	GameUnit lastActiveWarrior;
	Func<GameUnit> curMarkedTargetGetter;

	void Start() {
		cameraController = gameCamera.GetComponent<LookTargetCamera>();
		if ( cameraController == null ) {
			cameraController = gameCamera.gameObject.AddComponent<LookTargetCamera>();
		}
		cameraController.yAngle = this.yAngle;
		cameraController.distance = this.distance;

		Pvp2FightPanel.controller = this;
		UIUtility.ShowPanel( "Pvp2FightPanel" );

		PveFightBottomPanel.Show(
			() => {
				return !levelScript.finish;
			},
			() => {
				return activeWarrior;
			},
			( v ) => {
				enableAIControl = v;
			},
			() => {
				return enableAIControl;
			},
			showSwitch: true,
			showAI: true,
			showSwitchHint: false 
		);

		StartCoroutine( InitFirstWarrior() );
	}

	IEnumerator InitFirstWarrior() {
		while ( activeWarrior == null ) {
			yield return null;
		}
		LevelScript.ReportGameUnitSwitch( null, activeWarrior );
	}

	void OnDestroy() {
		UIUtility.HidePanel( "Pvp2FightPanel" );
	}
	void Update() {
		// Whenever the active warrior changes, its AI pause is set from the toggle and the timer
		// is reset to zero. This lets the AI take over at once if it is enabled.
		if ( activeWarrior != lastActiveWarrior ) {
			lastActiveWarrior = activeWarrior;
			if ( activeWarrior != null ) {
				activeWarrior.GetComponent<LevelPvP2WarriorAI>().pause = !enableAIControl;
			}
			interruptAIControlTimer = 0f;
		}

		// While the index is past the end of the list, the frame is skipped and the camera is not
		// moved.
		if ( _activeIndex >= levelScript.selfWarriors.Count )
			return;

		if ( activeWarrior == null ) {
			// With no live warrior at this index, the camera looks at the spawner instead.
			cameraController.targetPosition = levelScript.selfSpawner.transform.position;
		}
		else {
			interruptAIControlTimer -= Time.deltaTime;

			KofJoystickEvent.OnWarriorLoaded( activeWarrior );
			var result = ControllerUtility.UpdateWarriorControl( gameCamera, activeWarrior, ref warriorControlState );
			if ( result ) {
				// Any player input restarts a 2.2 s window in which the AI stays paused. For
				// example, input at t=0 sets the timer to 2.2. Once about 2.2 s of frames have
				// passed, the timer drops below 0 and the AI resumes if the toggle is on.
				interruptAIControlTimer = 2.2f;
			}

			var AIPause = true;
			if (interruptAIControlTimer < 0f ) {
				AIPause = false;
			}

			if ( enableAIControl && !AIPause ) {
				activeWarrior.GetComponent<LevelPvP2WarriorAI>().pause = false;
			}
			else {
				activeWarrior.GetComponent<LevelPvP2WarriorAI>().pause = true;
			}

			markedTarget = ControllerUtility.UpdateTargetMarking( activeWarrior, markedTarget );

			cameraController.targetPosition = activeWarrior.transform.position;
		}
	}

	public LevelPvP2WarriorRespawnData GetRespawnData( int index ) {
		// The index must be valid for selfRespawnData, since it is not clamped.
		return levelScript.selfRespawnData[ index ];
	}

	public void SwitchWarrior( int index ) {
		if ( levelScript.selfWarriors.Count == 0 ) {
			return;
		}

		// For example, index 5 with 3 warriors clamps to 2, and -1 clamps to 0.
		var switchIndex = Mathf.Clamp( index, 0, levelScript.selfWarriors.Count - 1 );
		if ( switchIndex == activeIndex ) {
			return;
		}

		if ( levelScript.selfWarriors[ switchIndex ] == null ) {
			return;
		}

		if ( activeWarrior != null ) {
			var origAI = activeWarrior.GetComponent<LevelPvP2WarriorAI>();
			// The warrior being left is unpaused so its AI keeps fighting on its own.
			origAI.pause = false;
		}

		var fromWarrior = activeWarrior;
		_activeIndex = switchIndex;
		KofJoystickEvent.OnWarriorLoaded( activeWarrior );

		LevelScript.ReportGameUnitSwitch( fromWarrior, activeWarrior );
	}
}
