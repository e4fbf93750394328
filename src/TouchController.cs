using UnityEngine;

/// <summary>Touch input component of the main camera; only switched on and off by GUIController.</summary>
public class TouchController : MonoBehaviour
{
}
