using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Puts back the original materials of every part that CTransparency made see-through (kept in
/// CStore.MaterialData, keyed by the part) and empties the store.
/// </summary>
public class COpacity : MonoBehaviour
{
    public void MakeAllOpaque()
    {
        foreach (KeyValuePair<object, object> kv in CStore.MaterialData)
        {
            GameObject part = (GameObject)kv.Key;
            if (part) part.GetComponent<Renderer>().materials = (Material[])kv.Value;
        }
        CStore.MaterialData.Clear();
    }
}
