using System;
using UnityEngine;

/// <summary>
/// One spawnable prefab: its id within a category such as "droid_fighter" or "collectables".
/// </summary>
[Serializable]
public class PrefabItem
{
    public string id;
    public string category;
    public GameObject prefab;
}
