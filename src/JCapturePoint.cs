/*
 * Holds a capture value clamped to -60..60 and colors the flag red below -30, blue above 30, and
 * grey in between.
 */
using UnityEngine;

public class JCapturePoint : MonoBehaviour
{
    public Renderer render_flag;
    public Material mat_blueFlag;
    public Material mat_redFlag;
    public Material mat_greyFlag;
    public float capturePoint;
    bool isFlagChanged;

    void Start()
    {
        SetFlag();
    }

    public void SetFlag()
    {
        // Crossing a threshold snaps the value to -60 or 60 only once; isFlagChanged blocks
        // repeats until the value returns to the grey band.
        if (capturePoint < -30)
        {
            if (isFlagChanged == false)
            {
                isFlagChanged = true;
                render_flag.material = mat_redFlag;
                capturePoint = -60;
            }
        }
        else if (capturePoint > 30)
        {
            if (isFlagChanged == false)
            {
                isFlagChanged = true;
                render_flag.material = mat_blueFlag;
                capturePoint = 60;
                print("?????");
            }
        }
        else
        {
            isFlagChanged = false;
            render_flag.material = mat_greyFlag;
        }


        // Example: a blue point at 60 raised by 10 to 70 is clamped back to 60.
        capturePoint = Mathf.Clamp(capturePoint, -60, 60);
    }
}
