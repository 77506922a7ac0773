/*
 * Keeps one team position filled by replacing its warrior from a queue of cards once the current
 * one is dead. TrySpawnNext takes the card at the front, silences the dead warrior and destroys it
 * later, then loads the new one asynchronously where the old one stood. Until the load callback
 * runs, inSpawning blocks further spawns and makes IsDeadSlot return false. IsDeadSlot reports a
 * slot with no living warrior and nothing left to spawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 队伍中的小队
/// </summary>
public class WarriorSlot {
	public Warrior curWarrior {
		get { return _curWarrior; }
	}
	public Vector3 defaultPos;
	public Quaternion defaultRotation;
	public Action<Warrior> onSpawned;

	Warrior _curWarrior;
	bool inSpawning;

	public void TrySpawnNext( List<WarriorCard> warriorQueue ) {
		if ( inSpawning ) {
			return;
		}

		if ( curWarrior != null && !curWarrior.isDead ) {
			return;
		}

		// 列表中没有可用的英雄
		if ( warriorQueue.Count == 0 ) {
			return;
		}

		// 队列中的下一个英雄
		var nextCard = warriorQueue[ 0 ];
		// The card is used up before loading starts, so a later call cannot spawn it a second
		// time.
		warriorQueue.RemoveAt( 0 );

		var pos = defaultPos;
		var rot = defaultRotation;
		var firstWarriorThisSlot = true;
		// A replacement appears where its predecessor died. Only the first warrior of the slot
		// uses the default pose.
		if ( curWarrior != null ) {
			pos = curWarrior.transform.position;
			rot = curWarrior.transform.rotation;
			firstWarriorThisSlot = false;
			curWarrior.AcquireSilence();
			// The dead body stays for 3 s before it is destroyed.
			DelayDestroyGameObjectUtil.DelayDestroy( curWarrior.gameObject, 3f );
			_curWarrior = null;
		}

		inSpawning = true;
		WarriorLoader.LoadWarriorAsync( nextCard, pos, rot, warrior => {
			var combatData = LevelLoader.Instance.CurLevel.GetWarriorCombatData( nextCard, 1f );
			warrior.BindCombatData( combatData );

			// 处理软锁
			var spellFilter = warrior.spellFilter;
			// Only replacements get the prologue spell set, never the slot's first warrior.
			if ( !firstWarriorThisSlot && spellFilter != null && spellFilter.prologueSpell != null ) {
				warrior.GetWarriorController().SetSpell( spellFilter.prologueSpell );
			}

			if ( spellFilter != null ) {
				Action<NormalSpellBase> SetLoadCD = ( spell ) => {
					if ( spell != null ) {
						if ( spell.normalSpellType == NormalSpellType.Buff ) {
							// Buff spells start with a 2 s cooldown after loading, while other
							// spell types keep theirs.
							spell.SetCooldown( 2f );
						}
					}
				};

				SetLoadCD( spellFilter.slot0 );
				SetLoadCD( spellFilter.slot1 );
				SetLoadCD( spellFilter.slot2 );
			}

			_curWarrior = warrior;

			warrior.GetWarriorController().ReplaceSpellCastRule<WarriorPvPAutoSpellRule>();

			// The flag is cleared before onSpawned runs, so the callback already sees the slot as
			// no longer spawning.
			inSpawning = false;
			warrior.EnablePassiveSpells();
			if ( onSpawned != null ) {
				onSpawned( warrior );
			}
		} );
	}

	public bool IsDeadSlot( List<WarriorCard> warriorQueue ) {
		if ( inSpawning ) {
			return false;
		}

		// 上一个英雄挂了，结果没法上场
		if ( curWarrior == null || ( curWarrior != null && curWarrior.isDead ) ) {

			// A slot counts as dead only when it has no living warrior and the queue is empty.
			if ( warriorQueue.Count == 0 ) {
				return true;
			}
		}
		return false;
	}
}
