using UnityEngine;

/// <summary>
/// One tuft of the grass that the surface lays along the top of the grid.
/// </summary>
public class Grass : MonoBehaviour
{
}
