using UnityEngine;

/// <summary>
/// Tints the materials of the object's renderers with the highlight colour and restores their
/// colours afterwards.
/// </summary>
public class CHighlight : MonoBehaviour
{
    private static readonly Color highlightColor = Color.yellow;

    private Material[] tinted;
    private Color[] saved;

    public void SetHighlight(bool on)
    {
        if (on && tinted == null)
        {
            var renderers = GetComponentsInChildren<Renderer>(true);
            tinted = new Material[renderers.Length];
            saved = new Color[renderers.Length];

            for (int i = 0; i < renderers.Length; i++)
            {
                tinted[i] = renderers[i].material;
                saved[i] = tinted[i].color;
                tinted[i].color = highlightColor;
            }
        }
        else if (!on && tinted != null)
        {
            for (int i = 0; i < tinted.Length; i++)
            {
                if (tinted[i])
                    tinted[i].color = saved[i];
            }
            tinted = null;
            saved = null;
        }
    }
}
