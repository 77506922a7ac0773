/*
 * In Start, builds a creature at the loader's position and rotation: an avatar, a Creature holding
 * the template and combat prop id, an AutoObjective with the loader's priority for
 * AutoObjectiveManager to pick from, and a NormalCreatureAI.
 */
using UnityEngine;

// Spawns its creature at its place the first time it is active.
public class CreatureLoader : MonoBehaviour
{
    public int autoObjectivePri;
    public int creatureTemplateId;
    public int combatPropId;

    void Start()
    {
        CreatureTemplate template = TemplateDict<int, CreatureTemplate>.GetTemplate(creatureTemplateId);
        GameObject go = new GameObject("Creature_" + creatureTemplateId);
        go.transform.position = transform.position;
        go.transform.rotation = transform.rotation;

        // A missing template, empty path or unloadable prefab leaves an empty avatar object in its
        // place.
        GameObject prefab = template != null && !string.IsNullOrEmpty(template.avatarPath) ? Resources.Load<GameObject>(template.avatarPath) : null;
        GameObject avatar = prefab != null ? Object.Instantiate(prefab) : new GameObject();
        avatar.name = "Avatar";
        avatar.transform.AttachTo(go.transform);

        Creature creature = go.AddComponent<Creature>();
        creature.templateData = template;
        creature.combatPropId = combatPropId;
        go.AddComponent<AutoObjective>().priority = autoObjectivePri;
        creature.cmpAI = go.AddComponent<NormalCreatureAI>();
        Debug.Log("CreatureLoader: spawned " + go.name + " with objective priority " + autoObjectivePri);
    }
}
