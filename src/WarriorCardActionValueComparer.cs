/*
 * Orders cards for sorting by action value, highest first, with null cards placed after every real
 * card.
 */
using System.Collections.Generic;

// Higher action value first; null cards last.
public class WarriorCardActionValueComparer : IComparer<WarriorCard>
{
    public int Compare(WarriorCard x, WarriorCard y)
    {
        if (x == y)
        {
            return 0;
        }
        if (x == null)
        {
            return 1;
        }
        if (y == null)
        {
            return -1;
        }
        // The arguments are swapped so larger values sort earlier: x at 9 and y at 4 gives
        // 4.CompareTo(9) = -1, so x comes first.
        return y.actionValue.CompareTo(x.actionValue);
    }
}
