/*
 * Draws a horizontally centred banner at the top of the screen with a localised label for the
 * deployment or supply phase, or nothing when the mode is off; the SetMode methods choose the
 * label, and callGUI has to run inside an OnGUI pass.
 */
using UnityEngine;

public class TopUI : MonoBehaviour
{
    public enum modes
    {
        off,
        deployment,
        supply
    }

    private int posX;

    private int posY;

    public GUIStyle textStyle;

    public Texture2D background;

    public modes mode;

    private void Start()
    {
        // Computed once, so later screen resizes don't re-centre it; for example, a 1920-wide
        // screen and a 1280-wide texture give 320.
        posX = (Screen.width - background.width) / 2;
        posY = 0;
    }

    public void SetModeOff()
    {
        mode = modes.off;
    }

    public void SetModeDeployment(bool enable)
    {
        // Disabling clears the mode only if deployment is current, so it can't cancel an active
        // supply banner.
        if (!enable && mode == modes.deployment)
        {
            mode = modes.off;
        }
        else if (enable)
        {
            mode = modes.deployment;
        }
    }

    public void SetModeSupply(bool enable)
    {
        // Same guard, so disabling supply leaves a deployment banner untouched.
        if (!enable && mode == modes.supply)
        {
            mode = modes.off;
        }
        else if (enable)
        {
            mode = modes.supply;
        }
    }

    public void callGUI()
    {
        if (mode != modes.off)
        {
            GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background, ScaleMode.ScaleAndCrop);
            if (mode == modes.deployment)
            {
                GUI.Label(new Rect(posX + 276, posY, 729f, 25f), Localisation.GetLocalText("deployment_phase"), textStyle);
                return;
            }
            if (mode == modes.supply)
            {
                GUI.Label(new Rect(posX + 276, posY, 729f, 25f), Localisation.GetLocalText("supply_mode"), textStyle);
            }
        }
    }
}
