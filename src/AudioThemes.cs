/*
 * Keeps one active sound theme chosen from setlist. Each entry is a GameObject whose children are
 * named after EnumAudioType values and carry an AudioSource. load_theme maps each enum value to
 * its child, and GetAudioClip then returns that child's clip. Number keys 1 to 9 set
 * selected_index in Update, and LateUpdate delays the switch by a quarter second through
 * load_selected_theme. The static entry points go through Instance, which is set in the
 * constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AudioThemes : MonoBehaviour
{
    public enum EnumAudioType
    {
        Analyze,
        Analyze_u,
        Explode,
        Explode_u,
        Glassy,
        Glassy_u,
        Hide,
        Hide_u,
        Peel,
        Peel_u,
        Title,
        Title_u,
        Reset,

        /// <summary>
        /// Not a sound: it counts the values before it, so load_theme loops over exactly the theme
        /// entries.
        /// </summary>
        COUNT
    }

    public static AudioThemes Instance = null;

    public List<GameObject> setlist = new List<GameObject>();
    private Dictionary<EnumAudioType, GameObject> sound_dict = null;
    /// <summary>
    /// selected_index is the requested theme and current_index the loaded one; a reload is
    /// scheduled while they differ.
    /// </summary>
    private int selected_index = 0;
    private int current_index = 0;

    private AudioThemes()
    {
        Instance = this;
    }

    private void Start()
    {
        if (setlist.Count < 1)
        {
            // An empty setlist stops startup, since there is no theme 0 to load.
            throw new ArgumentException("No audio set(s) assigned in AudioThemes class.");
        }
        LoadTheme(0);
    }

    private void Update()
    {

        //keypad
        if (Input.GetKeyUp(KeyCode.Keypad1))
            selected_index = 0;
        else if (Input.GetKeyUp(KeyCode.Keypad2))
            selected_index = 1;
        else if (Input.GetKeyUp(KeyCode.Keypad3))
            selected_index = 2;
        else if (Input.GetKeyUp(KeyCode.Keypad4))
            selected_index = 3;
        else if (Input.GetKeyUp(KeyCode.Keypad5))
            selected_index = 4;
        else if (Input.GetKeyUp(KeyCode.Keypad6))
            selected_index = 5;
        else if (Input.GetKeyUp(KeyCode.Keypad7))
            selected_index = 6;
        else if (Input.GetKeyUp(KeyCode.Keypad8))
            selected_index = 7;
        else if (Input.GetKeyUp(KeyCode.Keypad9))
            selected_index = 8;
        //regular
        else if (Input.GetKeyUp(KeyCode.Alpha1))
            selected_index = 0;
        else if (Input.GetKeyUp(KeyCode.Alpha2))
            selected_index = 1;
        else if (Input.GetKeyUp(KeyCode.Alpha3))
            selected_index = 2;
        else if (Input.GetKeyUp(KeyCode.Alpha4))
            selected_index = 3;
        else if (Input.GetKeyUp(KeyCode.Alpha5))
            selected_index = 4;
        else if (Input.GetKeyUp(KeyCode.Alpha6))
            selected_index = 5;
        else if (Input.GetKeyUp(KeyCode.Alpha7))
            selected_index = 6;
        else if (Input.GetKeyUp(KeyCode.Alpha8))
            selected_index = 7;
        else if (Input.GetKeyUp(KeyCode.Alpha9))
            selected_index = 8;

    }

    private void LateUpdate()
    {
        if (selected_index != current_index)
        {
            //load selected theme_after 1/4 sec to avoid double key hits
            Invoke("load_selected_theme", 0.25f);
        }
    }

    private void load_selected_theme()
    {
        // Several Invokes can be queued while the indexes differ; the first one loads the theme
        // and the rest return here.
        if (selected_index == current_index)
            return;
            
        // current_index is set before load_theme checks the range, so a key beyond setlist keeps
        // the old theme and stops further reload attempts.
        current_index = selected_index;
        load_theme(current_index);
    }

    public static void LoadTheme(int index)
    {
        Instance.load_theme(index);
    }

    private void load_theme(int index)
    {
        // Out-of-range indexes are ignored and leave the previous sound_dict in place.
        if (index < 0) return;

        if( index >= setlist.Count ) return;

        current_index = index;

        GameObject set = setlist[index];

        sound_dict = new Dictionary<EnumAudioType, GameObject>();
        for (int i = 0; i < (int)EnumAudioType.COUNT; i++)
        {
            EnumAudioType enumType = (EnumAudioType)i;

            Transform t = set.transform.FindChild(enumType.ToString());

            if (t == null)
            {
                Debug.LogError("Failed to find child with name: " + enumType.ToString());
                // A missing child is logged and skipped, so that sound later gives a null clip.
                continue;
            }

            sound_dict.Add(enumType, t.gameObject);

        }


    }

    public static AudioClip GetAudioClip(EnumAudioType pAudioType)
    {
        return Instance.get_audio_clip(pAudioType);
    }


    private AudioClip get_audio_clip(EnumAudioType pAudioType)
    {
        AudioClip clip = null;

        // A missing key or AudioSource throws inside the try; the exception is logged and null is
        // returned.
        try
        {
            GameObject obj = sound_dict[pAudioType];
            clip = obj.GetComponent<AudioSource>().clip;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        return clip;
    }




}
