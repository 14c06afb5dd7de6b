// The host's part for the level builder: its scene as the editor would hold it.
using UnityEngine;

public static partial class Host
{
    public static void BuildLevelBuilder()
    {
    }
}
