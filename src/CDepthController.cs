/*
 * On-screen control for the interaxial value of a stereo camera on the same object, with a toggle
 * between auto depth and a manual slider. When auto depth is on, LateUpdate copies the camera's
 * value into pos so the disabled slider follows it, and a toolbar picks the convergence method.
 * When it is off, the slider writes pos back to the camera. Nothing is drawn unless both
 * components were found in Start.
 */
using UnityEngine;
using System;

public class CDepthController : MonoBehaviour
{
    private s3dCamera cam;
    private float pos = 120f;
    private s3dAutoDepth autoDepth;
    private bool enableAutoDepth = true;
    private bool lastvalue = true;
    private bool canWork = false;
    private Rect r;
    private Rect adr;
    private Rect tbrect;
    /// <summary>
    /// -1 leaves no toolbar option highlighted until one is clicked.
    /// </summary>
    private int sel = -1;
    private int lastsel = -1;
    private string[] convergenceoptions;

    void Start()
    {
        cam = this.GetComponent<s3dCamera>();
        autoDepth = this.GetComponent<s3dAutoDepth>();
        canWork = (autoDepth != null) && (cam != null);
        enableAutoDepth = canWork; //if we can work, we start enabled
        convergenceoptions = new string[] { "Percent", "Center", "Click", "Mouse", "Object" };
        // The slider sits at the right edge, centred vertically; all rects are sized once from the
        // screen size at Start.
        r = new Rect(Screen.width - 50, (Screen.height - 200) / 2, 50, 200);
        adr = new Rect(Screen.width - 100, 5, 100, 30);
        tbrect = new Rect(Screen.width - 300, 50, 300, 50);
    }

    void LateUpdate()
    {
        if (enableAutoDepth)
        {
            pos = cam.interaxial;
        }
    }

    void OnGUI()
    {
        if (canWork)
        {
            enableAutoDepth = GUI.Toggle(adr, enableAutoDepth, "AUTODEPTH");
            if (enableAutoDepth != lastvalue)
            {
                lastvalue = enableAutoDepth;
                if (!enableAutoDepth)
                {
                    // Turning auto depth off removes the component; turning it on adds a fresh
                    // one.
                    Destroy(autoDepth);
                }
                else
                {
                    autoDepth = this.gameObject.AddComponent<s3dAutoDepth>();
                    // Setting both to 1 highlights Center without running the switch below, so the
                    // new component keeps its own default method.
                    sel = lastsel = 1;
                }
            }


            if (!enableAutoDepth)
            {
                // The top of the slider is 240 and the bottom is 0.
                pos = GUI.VerticalSlider(r, pos, 240f, 0);
                cam.interaxial = pos;
            }
            else
            {
                GUI.enabled = false;
                pos = GUI.VerticalSlider(r, pos, 240f, 0);
                GUI.enabled = true;
                sel = GUI.Toolbar(tbrect, sel, convergenceoptions);
                if (sel != lastsel)
                {
                    lastsel = sel;
                    switch (sel)
                    {
                        case 0: autoDepth.convergenceMethod = converge.Percent; break;
                        case 1: autoDepth.convergenceMethod = converge.Center; break;
                        case 2: autoDepth.convergenceMethod = converge.Click; break;
                        case 3: autoDepth.convergenceMethod = converge.Mouse; break;
                        case 4: autoDepth.convergenceMethod = converge.Object; break;
                    }
                }
            }
        }
    }
}
