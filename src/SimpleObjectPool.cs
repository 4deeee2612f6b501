using UnityEngine;

/// <summary>
/// Hands out new rows made from its prefab.
/// </summary>
public class SimpleObjectPool : MonoBehaviour
{
    public GameObject prefab;

    public GameObject GetObject()
    {
        return Instantiate(prefab);
    }
}
