using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Instantiates project objects under the marker object and keeps them by id.
/// </summary>
public static class IOManager
{
    private static Dictionary<int, CObject> objects = new Dictionary<int, CObject>();
    private static int nextId;

    public static void Init()
    {
        objects = new Dictionary<int, CObject>();
    }

    /// <summary>
    /// Copies source under GUIController.markerObject (keeping its local pose) and returns the new
    /// object's id.
    /// </summary>
    public static int Instantiate(string name, Transform source, EnumObjectType type)
    {
        var go = (GameObject)Object.Instantiate(source.gameObject, GUIController.Instance.markerObject);
        if (!string.IsNullOrEmpty(name))
            go.name = name;
        go.SetActive(true);

        var co = go.AddComponent<CObject>();
        co.ObjectType = type;

        int id = nextId++;
        objects[id] = co;
        return id;
    }

    /// <summary>The object of that id, or null when there is none (or it was destroyed).</summary>
    public static CObject GetInstantiatedObject(int id)
    {
        CObject co;
        if (objects.TryGetValue(id, out co) && co != null)
            return co;
        return null;
    }

    public static void ReleaseObject(int id)
    {
        var co = GetInstantiatedObject(id);
        if (co != null)
            co.gameObject.SetActive(false);
    }

    public static void FlushObjects()
    {
        foreach (var co in objects.Values)
        {
            if (co != null)
                Object.Destroy(co.gameObject);
        }
        objects.Clear();
    }
}
