using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WelraNo.Settings;

/// <summary>
/// The prefabs the spawning manager and the effects pick from, by id and category.
/// </summary>
[SettingsManager]
public class PrefabSettings : Settings<PrefabSettings>, ISettingsProvider
{
    public List<PrefabItem> items = new List<PrefabItem>();

    /// <summary>
    /// Null when no item has this id in this category.
    /// </summary>
    public PrefabItem FindPrefabItem(string id, string category)
    {
        return items.FirstOrDefault(item => item.id == id && item.category == category);
    }

    /// <summary>
    /// Any item of the category, each equally likely; null when the category is empty.
    /// </summary>
    public PrefabItem RandomPrefabItem(string category)
    {
        var categoryItems = items.Where(item => item.category == category).ToList();
        return categoryItems.Count == 0 ? null : categoryItems[Random.Range(0, categoryItems.Count)];
    }
}
