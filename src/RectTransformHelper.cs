using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <para>A class to directly manipulate the transform component like C# properties</para>
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class RectTransformHelper : TransformHelper
{
    /// <summary>The cached RectTransform component</summary>
    private RectTransform rectTransform;

    /// <summary>Gets the RectTransform for this transform</summary>
    public RectTransform RectTransform
    {
        // The component is cached on first access; RequireComponent makes sure one exists.
        get
        {
            // The Unity bool conversion also fetches the component again if the cached one has
            // been destroyed.
            if (!rectTransform)
            {
                rectTransform = GetComponent<RectTransform>();
            }

            return rectTransform;
        }
    }

    /// <summary>Sets the RectTransforms anchored position</summary>
    public void SetAnchoredPosition(Vector2 position)
    {
        // Unlike the HelperExtensions SetPivot, these setters do not adjust anything else, so a
        // pivot change here can move the rect on screen.
        RectTransform.anchoredPosition = position;
    }

    /// <summary>Sets the RectTransforms anchored position 3d</summary>
    public void SetAnchoredPosition3D(Vector3 position)
    {
        RectTransform.anchoredPosition3D = position;
    }

    /// <summary>Sets the RectTransforms anchored anchor max</summary>
    public void SetAnchorMax(Vector2 anchor)
    {
        RectTransform.anchorMax = anchor;
    }

    /// <summary>Sets the RectTransforms anchored anchor min</summary>
    public void SetAnchorMin(Vector2 anchor)
    {
        RectTransform.anchorMin = anchor;
    }

    /// <summary>Sets the RectTransforms offset max</summary>
    public void SetOffsetMax(Vector2 offset)
    {
        RectTransform.offsetMax = offset;
    }

    /// <summary>Sets the RectTransforms offset min</summary>
    public void SetOffsetMin(Vector2 offset)
    {
        RectTransform.offsetMin = offset;
    }

    /// <summary>Sets the RectTransforms pivot</summary>
    public void SetPivot(Vector2 pivot)
    {
        // Setting the pivot directly moves the rect; HelperExtensions.SetPivot keeps its position
        // instead.
        RectTransform.pivot = pivot;
    }

    /// <summary>Sets the RectTransforms sizeDelta</summary>
    public void SetSizeDelta(Vector2 size)
    {
        RectTransform.sizeDelta = size;
    }

    /// <summary>Sets the width and height of the widget via the anchor</summary>
    public void SetWidthHeight(Vector2 size)
    {
        // Width is set before height; the two axes do not affect each other, so the order does not
        // matter.
        SetWidth(size.x);
        SetHeight(size.y);
    }

    /// <summary>Sets the width of the widget via the anchor</summary>
    public void SetWidth(float width)
    {
        // Size is measured relative to the current anchors, so with stretched anchors this changes
        // sizeDelta as needed to reach the requested width.
        RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }

    /// <summary>Sets the height of the widget via the anchor</summary>
    public void SetHeight(float height)
    {
        RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }
}
