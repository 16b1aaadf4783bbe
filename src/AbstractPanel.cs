/*
 * Base for UI panels. It caches the RectTransform, shows or hides the whole GameObject and
 * reorders the panel among its siblings. It can also switch the panel on or off after a delay;
 * those delayed calls run as coroutines on this component, so they stop if the GameObject is
 * deactivated first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractPanel : MonoBehaviour
{
    private RectTransform rectTransform;

    protected RectTransform RectTransform
    {
        get {
            // Unity's overloaded bool test, so a missing or destroyed cached component is looked
            // up again.
            if (!rectTransform) {
                rectTransform = GetComponent<RectTransform>();
            }
            return rectTransform;
        }
    }

    public bool Active
    {
        get { return gameObject.activeInHierarchy; }
    }

    public void SetActive(bool state)
    {
        if (state != gameObject.activeInHierarchy) {
            gameObject.SetActive(state);
        }
    }

    public void SetDepth(int depth)
    {
        RectTransform.SetSiblingIndex(depth);
    }

    /// <summary>
    /// Activate the GameObject after a delay
    /// </summary>
    /// <param name="delay">Seconds</param>
    public void ActivateDelayed(float delay)
    {
        StartCoroutine(SetActiveDelayed(true, delay));
    }

    /// <summary>
    /// Deactivate the GameObject after a delay
    /// </summary>
    /// <param name="delay">Seconds</param>
    public void DeactivateDelayed(float delay)
    {
        StartCoroutine(SetActiveDelayed(false, delay));
    }

    private IEnumerator SetActiveDelayed(bool state, float delay)
    {
        // With a delay of zero or less nothing is yielded, so the state is set at once, inside the
        // StartCoroutine call.
        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        }

        SetActive(state);
    }
}
