using UnityEngine;
using System.Collections;

public class JButton : MonoBehaviour
{
    public GameObject[] targets;
    public float delay_forDeactivate;
    public bool isPressed;

    public Material mat_pressed;
    public Material mat_notPressed;

    /// <summary>
    /// Only a press (true) starts the cycle, restarting one still running; a release does nothing,
    /// because the targets are deactivated by the timer.
    /// </summary>
    public void OnPressed(bool isPressed)
    {
        if (isPressed == true)
        {
            StopCoroutine("IEnum_onPressed");
            StartCoroutine("IEnum_onPressed");
        }
    }

    /// <summary>
    /// Sends Activate to every target, waits delay_forDeactivate seconds, then sends Deactivate to
    /// the same targets.
    /// </summary>
    IEnumerator IEnum_onPressed()
    {
        isPressed = true;
        renderer.material = mat_pressed;
        for (int i = 0; i < targets.Length; i++)
        {
            targets[i].SendMessage("Activate");
        }

        yield return new WaitForSeconds(delay_forDeactivate);

        isPressed = false;
        renderer.material = mat_notPressed;
        for (int i = 0; i < targets.Length; i++)
        {
            targets[i].SendMessage("Deactivate");
        }
    }
}
