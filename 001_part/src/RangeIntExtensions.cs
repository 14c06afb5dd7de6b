/*
 * Tests whether an index lies in a RangeInt, with end excluded.
 */
using UnityEngine;

public static class RangeIntExtensions
{
    public static bool Contains(this RangeInt range, int index) {
        return index >= range.start && index < range.end;
    }
}
