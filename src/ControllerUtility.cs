/*
 * Static helpers shared by fight controllers: automatic switching, target outlining, switch
 * cooldowns, and healing and rage gains between levels. Per-card state lives in the current
 * level's combat data through GetWarriorCombatData. SetWarriorSwitchCD writes lastAttend there and
 * GetWarriorSwitchCD reads it back. WarriorControlState carries mouse and drag state across frames
 * for UpdateWarriorControl and the drag helper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ControllerUtility
{
	/// <summary>
	/// Switches only when switching is allowed, the active warrior's card is in cards, it is not in
	/// ultimate speed and its hp is below 20%. It then scans the cards after the active index,
	/// wrapping around; with 4 cards and active index 2 the order is 3, 0, 1, 2. It picks the first
	/// card with hp &gt; 0, no switch cooldown left and a different card. Returns true only when
	/// switchFunc was called.
	/// </summary>
	public static bool TryAutoSwitch(bool switchable, Warrior activeWarrior, WarriorCard[] cards, Func<WarriorCard, bool> switchFunc)
	{
		if (!switchable)
		{
			return false;
		}
		if (activeWarrior == null)
		{
			return false;
		}
		if (activeWarrior.inUltimateSpeed)
		{
			return false;
		}
		int activeIndex = -1;
		for (int i = 0; i < cards.Length; i++)
		{
			if (activeWarrior.warriorCard == cards[i])
			{
				activeIndex = i;
				break;
			}
		}
		if (activeIndex == -1)
		{
			return false;
		}
		if (activeWarrior.hp / activeWarrior.maxHp < 0.2f)
		{
			for (int j = 0; j < cards.Length; j++)
			{
				int index = (activeIndex + j + 1) % cards.Length;
				GameUnitCombatData warriorCombatData = LevelLoader.Instance.CurLevel.GetWarriorCombatData(cards[index], 1f);
				if (warriorCombatData.hp > 0f)
				{
					float warriorSwitchCD = ControllerUtility.GetWarriorSwitchCD(cards[index]);
					if (warriorSwitchCD <= 0f)
					{
						if (cards[index] != activeWarrior.warriorCard)
						{
							switchFunc.Invoke(cards[index]);
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Outlines the controller's current target and clears the outline on the previous one. The
	/// caller must keep the returned unit and pass it back next time. While the warrior is dead,
	/// nothing changes.
	/// </summary>
	public static GameUnit UpdateTargetMarking(Warrior activeWarrior, GameUnit lastMarkedTarget)
	{
		GameUnit target = activeWarrior.GetWarriorController().target;
		if (!activeWarrior.isDead && target != lastMarkedTarget)
		{
			if (lastMarkedTarget != null)
			{
				// The previous target got its PPEffectTarget from this method when it was marked.
				lastMarkedTarget.GetComponent<PPEffectTarget>().effectType = PPEffectTarget.EffectTypes.None;
			}
			if (target != null)
			{
				PPEffectTarget ppeffectTarget = target.gameObject.AddMissingComponent<PPEffectTarget>();
				ppeffectTarget.effectType = PPEffectTarget.EffectTypes.Outline;
				ppeffectTarget.color = new Color(0.9764f, 0.2627f, 0.145f);
				ppeffectTarget.width = 0.006f;
			}
			lastMarkedTarget = target;
		}
		return lastMarkedTarget;
	}

	/// <summary>
	/// The cooldown is 10 − 0.004 × finalProperty.cooldown, minus the time since lastAttend, with a
	/// floor of 0. For example, a cooldown of 500 gives 8 s, and a card that attended 3 s ago has 5
	/// s left.
	/// </summary>
	public static float GetWarriorSwitchCD(WarriorCard card)
	{
		float sinceAttend = Time.time - LevelLoader.Instance.CurLevel.GetWarriorCombatData(card, 1f).lastAttend;
		if (card == null || card.finalProperty == null)
		{
			return 0f;
		}
		float switchCD = 10f - 0.004f * card.finalProperty.cooldown;
		return Mathf.Max(switchCD - sinceAttend, 0f);
	}

	/// <summary>
	/// Stamps the current time as lastAttend, which restarts that card's switch cooldown.
	/// </summary>
	public static void SetWarriorSwitchCD(WarriorCard card)
	{
		if (card == null)
		{
			return;
		}
		if (LevelLoader.Instance.CurLevel == null)
		{
			return;
		}
		LevelLoader.Instance.CurLevel.GetWarriorCombatData(card, 1f).lastAttend = Time.time;
	}

	public static void ResumeWarriorHpOnSwitch(Warrior warrior)
	{
		warrior.hp += warrior.warriorCard.finalProperty.hpRechange * 30f;
	}

	/// <summary>
	/// For each card with hp &gt; 0, adds finalProperty.ragePoint to its stored rage, clamped to
	/// 0–5. It shows the real gain on the matching warrior's HUD; for example, rage 4 plus 2
	/// becomes 5 and shows "+1". A zero gain shows nothing.
	/// </summary>
	public static void AddRagePointOnEnterNextLevel(Warrior[] warriorsInScene, WarriorCard[] cards)
	{
		Dictionary<WarriorCard, int> rageGains = new Dictionary<WarriorCard, int>();
		foreach (WarriorCard warriorCard in cards)
		{
			if (warriorCard != null)
			{
				GameUnitCombatData warriorCombatData = LevelLoader.Instance.CurLevel.GetWarriorCombatData(warriorCard, 1f);
				if (warriorCombatData.hp > 0f)
				{
					int ragePoint = warriorCombatData.ragePoint;
					warriorCombatData.ragePoint = Mathf.Clamp(warriorCombatData.ragePoint + (int)warriorCard.finalProperty.ragePoint, 0, 5);
					rageGains[warriorCard] = warriorCombatData.ragePoint - ragePoint;
				}
			}
		}
		foreach (Warrior warrior in warriorsInScene)
		{
			if (rageGains.ContainsKey(warrior.warriorCard))
			{
				HudTarget hudTarget = warrior.hudTarget;
				int gain = rageGains[warrior.warriorCard];
				if (hudTarget != null && hudTarget.hudPanel != null && gain > 0)
				{
					hudTarget.hudPanel.AddFloatingText("+" + gain, 8);
				}
			}
		}
	}

	/// <summary>
	/// Adds hpRechange × resumeCoefficient to each living card's stored hp, clamped to maxHp. Every
	/// warrior in the scene plays the effect, but only cards that actually gained hp show the gain,
	/// cut to a whole number.
	/// </summary>
	public static void ResumeWarriorHpOnEnterNextLevel(Warrior[] warriorsInScene, WarriorCard[] cards, float resumeCoefficient)
	{
		Dictionary<WarriorCard, float> healed = new Dictionary<WarriorCard, float>();
		foreach (WarriorCard warriorCard in cards)
		{
			if (warriorCard != null)
			{
				GameUnitCombatData warriorCombatData = LevelLoader.Instance.CurLevel.GetWarriorCombatData(warriorCard, 1f);
				if (warriorCombatData.hp > 0f)
				{
					float hp = warriorCombatData.hp;
					warriorCombatData.hp += warriorCard.finalProperty.hpRechange * resumeCoefficient;
					warriorCombatData.hp = Mathf.Clamp(warriorCombatData.hp, 0f, warriorCombatData.maxHp);
					healed[warriorCard] = warriorCombatData.hp - hp;
				}
			}
		}
		foreach (Warrior warrior in warriorsInScene)
		{
			warrior.specialEffectTarget.CreateEffect(21703701, string.Empty, null);
			if (healed.ContainsKey(warrior.warriorCard))
			{
				HudTarget hudTarget = warrior.hudTarget;
				float amount = healed[warrior.warriorCard];
				if (hudTarget != null && hudTarget.hudPanel != null && amount > 0f)
				{
					hudTarget.hudPanel.AddFloatingText("+" + (int)amount, 5);
				}
			}
		}
	}

	/// <summary>
	/// Creates state when it is null. While the pointer is over UI or the warrior is dead,
	/// releasing the left button ends any drag and the method returns false. Otherwise it returns
	/// whether the joystick is working.
	/// </summary>
	public static bool UpdateWarriorControl(Camera gameCamera, Warrior warrior, ref ControllerUtility.WarriorControlState state)
	{
		if (state == null)
		{
			state = new ControllerUtility.WarriorControlState();
		}
		if (UIUtility.IsOverUI(Input.mousePosition) || warrior.isDead)
		{
			if (Input.GetMouseButtonUp(0))
			{
				state.StopDragging();
			}
			return false;
		}
		return KofJoystickEvent.IsWorking();
	}

	private static void WarriorControlMouseClick(Camera gameCamera, Warrior warrior, ControllerUtility.WarriorControlState state)
	{
		Vector3 point;
		if (ControllerUtility.WarriorControlRaycast(gameCamera, out point))
		{
			warrior.GetWarriorController().SetDestPoint(point, false);
			EffectCreator.CreateEffectAt(22200101, point, Vector3.zero, null, null);
		}
	}

	/// <summary>
	/// Moves the destination to the cursor each frame. dragEffectLoading stops duplicate effect
	/// loads, and if the drag ended before the load arrived, the loaded object is destroyed.
	/// </summary>
	private static void WarriorControlMouseDrag(Camera gameCamera, Warrior warrior, ControllerUtility.WarriorControlState state)
	{
		Vector3 point;
		if (ControllerUtility.WarriorControlRaycast(gameCamera, out point))
		{
			warrior.GetWarriorController().SetDestPoint(point, true);
			if (state.dragEffectObj == null && !state.dragEffectLoading)
			{
				state.dragEffectLoading = true;
				EffectCreator.CreateEffectAt(22200102, Vector3.zero, Vector3.zero, delegate(GameObject go)
				{
					if (!state.isDragging)
					{
						UnityEngine.Object.Destroy(go);
						state.dragEffectLoading = false;
					}
					else
					{
						state.dragEffectObj = go;
						state.dragEffectLoading = false;
					}
				}, null);
			}
			if (state.dragEffectObj != null)
			{
				state.dragEffectObj.transform.position = point;
			}
		}
	}

	/// <summary>
	/// Casts 500 units against the Floor and GameUnit layers. A hit on a unit returns the unit's
	/// position rather than the hit point.
	/// </summary>
	private static bool WarriorControlRaycast(Camera gameCamera, out Vector3 position)
	{
		position = default(Vector3);
		Ray ray = gameCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit raycastHit;
		if (Physics.Raycast(ray, out raycastHit, 500f, 1 << LayerMask.NameToLayer("Floor") | 1 << LayerMask.NameToLayer("GameUnit")))
		{
			if (raycastHit.transform.gameObject.layer == LayerMask.NameToLayer("GameUnit"))
			{
				position = raycastHit.transform.position;
			}
			else
			{
				position = raycastHit.point;
			}
			return true;
		}
		return false;
	}

	public class WarriorControlState
	{
		/// <summary>
		/// Clears the flags and destroys the drag effect. A load still in flight is destroyed when
		/// it arrives, because isDragging is then false.
		/// </summary>
		public void StopDragging()
		{
			this.isDragging = false;
			this.isMouseDown = false;
			if (this.dragEffectObj != null)
			{
				UnityEngine.Object.Destroy(this.dragEffectObj);
				this.dragEffectObj = null;
			}
		}

		public float lastClickTime;

		public bool isDragging;

		public GameObject dragEffectObj;

		public bool dragEffectLoading;

		public bool isMouseDown;
	}
}
