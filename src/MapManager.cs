using UnityEngine;

/// <summary>
/// Distances on the board.
/// </summary>
public class MapManager : MonoBehaviour
{
    public static MapManager Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The larger of the two axis distances between two cells.
    /// </summary>
    public int checkLongDistanceByIndex(Vector2 from, Vector2 to)
    {
        return Mathf.Max(Mathf.RoundToInt(Mathf.Abs(from.x - to.x)), Mathf.RoundToInt(Mathf.Abs(from.y - to.y)));
    }
}
