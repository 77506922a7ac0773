// A pet fights like a monster but never moves.
public class CreaturePetAI : NormalCreatureAI
{
    protected override bool canMove
    {
        get { return false; }
    }
}
