/*
 * Each frame, sets isVisible true if at least one listed renderer is visible to a camera,
 * otherwise false.
 */
using UnityEngine;

public class CullingChecker : MonoBehaviour
{
    public Renderer[] renderers;
    public bool isVisible;

	void Update ()
    {
        int visibleCount = 0;
        for (int i = 0; i < renderers.Length; ++i)
		{
            if (renderers[i].isVisible)
			{
                visibleCount++;
            }
        }
        isVisible = visibleCount > 0 ? true : false;
    }
}
