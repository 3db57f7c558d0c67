/*
 * While the character stays inside a trigger tagged CapturePoint, adds 10 to that point every
 * second, refreshes its flag and shows the progress; leaving the trigger stops this.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JCharacterEvent : MonoBehaviour
{

    void OnTriggerEnter(Collider col)
    {
        switch (col.tag)
        {
            case "CapturePoint":
                // Started by name so OnTriggerExit can stop it by the same name.
                StartCoroutine("IEnum_capture", col.GetComponent<JCapturePoint>());
                break;

            default:
                break;
        }
    }

    IEnumerator IEnum_capture(JCapturePoint point)
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            point.capturePoint += 10;
            point.SetFlag();
            // Maps -60..60 onto 0..100%: 0 shows 50%, 30 shows 75%.
            JUi.instance.Show_msg("Progress " + ((point.capturePoint + 60) / 1.2f).ToString("0") + "%");
        }
    }

    void OnTriggerExit(Collider col)
    {
        switch (col.tag)
        {
            case "CapturePoint":
                JUi.instance.Hide_msg();
                StopCoroutine("IEnum_capture");
                break;

            default:
                break;
        }
    }
}
