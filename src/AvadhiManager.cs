/*
 * Component that only exposes its instance through a static field set in the constructor.
 */
using UnityEngine;


public class AvadhiManager : MonoBehaviour
{
    public static AvadhiManager Instance;

    private AvadhiManager()
    {
        Instance = this;
    }

    // Use this for initialization
    private void Start()
    {
    }
}
