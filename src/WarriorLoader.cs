/*
 * Builds a warrior GameObject from a WarriorCard inside the AssetLoader callback, so nothing
 * exists until the blank avatar load returns. AddSpell turns each non-null spell entry into a
 * NormalSpellBase component on the same object, and these fill the SpellFilter that the cast rules
 * read.
 */
using System;
using UnityEngine;

public static class WarriorLoader
{
    // Builds the card's warrior a frame later at pos/rot (blank avatar, controller, nav agent, spells,
    // HUD), unbound to any combat data, and hands it to onLoaded.
    public static void LoadWarriorAsync(WarriorCard card, Vector3 pos, Quaternion rot, Action<Warrior> onLoaded)
    {
        AssetLoader.Load("Avatars/blank", asset =>
        {
            // A null or empty card name falls back to the entry number, e.g. entry 12 gives
            // Warrior_12.
            GameObject go = new GameObject(string.IsNullOrEmpty(card.name) ? "Warrior_" + card.entry : card.name);
            go.transform.position = pos;
            go.transform.rotation = rot;
            // A failed load (null asset) still gets an empty Avatar child, so the warrior is built
            // either way.
            GameObject avatar = asset != null ? (GameObject)UnityEngine.Object.Instantiate(asset) : new GameObject();
            avatar.name = "Avatar";
            avatar.transform.AttachTo(go.transform);
            Warrior warrior = go.AddComponent<Warrior>();
            warrior.warriorCard = card;
            // Added after Warrior because WarriorController.Awake looks the Warrior up with
            // GetComponent as soon as it is added.
            go.AddComponent<WarriorController>();
            SpellFilter spells = new SpellFilter();
            spells.slot0 = AddSpell(warrior, card.slot0);
            spells.slot1 = AddSpell(warrior, card.slot1);
            spells.slot2 = AddSpell(warrior, card.slot2);
            spells.prologueSpell = AddSpell(warrior, card.prologue);
            spells.ultimateSpell = AddSpell(warrior, card.ultimate);
            warrior.spellFilter = spells;
            go.AddComponent<HudTarget>();
            int layer = LayerMask.NameToLayer("GameUnit");
            // NameToLayer gives -1 when the project has no GameUnit layer, and the layers are then
            // left as they are.
            if (layer >= 0)
                go.SetLayerRecursively(layer);
            Debug.Log("[load] " + go.name + " at " + pos);
            if (onLoaded != null)
                onLoaded(warrior);
        }, GameAsset.AssetLoadPriority.Middle);
    }

    static NormalSpellBase AddSpell(Warrior warrior, WarriorSpellData data)
    {
        if (data == null)
            return null;
        NormalSpellBase spell = warrior.gameObject.AddComponent<NormalSpellBase>();
        spell.caster = warrior;
        spell.spellId = data.id;
        // Any type other than exactly "Buff" (case-sensitive, null included) becomes an Attack
        // spell.
        spell.normalSpellType = data.type == "Buff" ? NormalSpellType.Buff : NormalSpellType.Attack;
        spell.ratio = data.ratio;
        spell.range = data.range;
        spell.cooldown = data.cooldown;
        spell.hurtEffectId = data.hurtEffect;
        return spell;
    }
}
