using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <para>A  class of utility functions in a more condensed form under the HelperExtensions class.</para>
/// <para>All functions can be called directly as if it were bound to the Transform or RectTransform class.</para>
/// <para>Eg:</para>
/// <para>transfrom.DestroyChildObjects();</para>
/// <para>rectTransfrom.RemoveChildComponents&lt;SpriteRenderer&gt;();</para>
/// </summary>
public static class HelperExtensions
{
    #region RectTransform
    /// <summary>Sets the RectTransform pivot without changing the rectangles x y positions</summary>
    /// <param name="rectTransform">The rectTransform to pivot</param>
    /// <param name="pivot">The new pivot to set on the rect transform</param>
    public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
    {
        // The Unity null check also treats a destroyed RectTransform as null, so the call does
        // nothing in that case.
        if (rectTransform == null)
        {
            return;
        }
        else
        {
            // Get the size of the rectangle
            Vector2 size = rectTransform.rect.size;

            // Cacluclate the delta of the given pivot and the current pivot
            Vector2 deltaPivot = rectTransform.pivot - pivot;

            // Calculate the delta vecotr
            Vector3 deltaPos = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);

            // Set the new pivot for this rect
            rectTransform.pivot = pivot;

            // Update the position
            rectTransform.localPosition -= deltaPos;
        }
    }

    /// <summary>
    /// <para>Sorts the children of a given parent RectTransform without changing the rectanlges x y positions</para>
    /// <para>Note: This function is a bit laggy during runtime, use it sparringly</para>
    /// </summary>
    /// <param name="rectTransform">The rectTransform object that is the parent</param>
    /// <param name="comparison">The comparison function, best in the form of a lambda</param>
    public static void SortChildren(this RectTransform rectTransform, System.Comparison<RectTransform> comparison)
    {
        // Without a comparison there is no order to apply, so the sibling order is left as it is.
        if (rectTransform == null || comparison == null)
        {
            return;
        }
        else
        {
            // The children are copied first because changing sibling indexes while enumerating the
            // transform would change the order being walked.
            List<RectTransform> children = new List<RectTransform>(rectTransform.childCount);

            // Create a copy of all transforms
            foreach (RectTransform child in rectTransform)
            {
                children.Add(child);
            }

            // Sort the copied list
            children.Sort(comparison);

            // Cycle through that new list and set the sibling index
            for (int i = 0; i < children.Count; i++)
            {
                // Setting each index from 0 upward in sorted order leaves the hierarchy exactly in
                // list order, and the layout then draws children in that order.
                children[i].SetSiblingIndex(i);
            }
        }
    }
    #endregion


    #region Trans
    /// <summary>Destroys all the child gameObject of a given component/transform</summary>
    /// <param name="transform">The transform to clear all child gameObjects</param>
    public static void DestroyChildObjects(this Transform transform)
    {
        // The Unity null check also covers a transform that has already been destroyed.
        if (transform == null)
        {
            return;
        }
        else
        {
            // Create an array of transforms
            List<Transform> children = new List<Transform>(transform.childCount);

            // Add all children to the array
            foreach (Transform child in transform)
            {
                // Children are copied into a list first so the transform's child collection is not
                // changed while it is being enumerated.
                children.Add(child);
            }

            // Destroying in the above foreach would cause a problem because we'd be destroying while enumerating
            // So instead use foreach on the list. There is no problem reenumerating over the array.
            children.ForEach((child) =>
            {
                // Object.Destroy is deferred to the end of the frame, so childCount still includes
                // these children until then.
                Object.Destroy(child.gameObject);
            });
        }
    }

    /// <summary>Sets the layer of this Transform and all of its children</summary>
    /// <param name="transform">The transform to set the layer to</param>
    /// <param name="layer">The new layer</param>
    public static void SetLayerRecursively(this Transform transform, int layer)
    {
        if (transform == null)
        {
            return;
        }
        else
        {
            // The root is set before the recursion, so the whole subtree ends up on the same
            // layer, inactive children included.
            transform.gameObject.layer = layer;

            // Recursion depth equals the depth of the hierarchy.
            foreach (Transform child in transform)
            {
                // Recursive call
                SetLayerRecursively(child, layer);
            }
        }
    }

    #endregion


    #region Comp Extensions
    /// <summary>Gets a Component in all chidren, children gameObjects</summary>
    /// <typeparam name="T">The generic type to find</typeparam>
    /// <param name="component">The component to find child Components in</param>
    /// <param name="includeInactive">Set to true if you want to include inactive gameObjects</param>
    /// <returns>Returns the found component or null</returns>
    public static T GetComponentInChildren<T>(this Component component, bool includeInactive) where T : Component
    {
        // The Unity null check also treats a destroyed component as null.
        if (component == null)
        {
            return null;
        }
        else
        {
            // The search checks this object before any child and is depth first: the first child's
            // whole subtree is searched before the second child.
            if (includeInactive)
            {
                // Check in this transform first
                T foundComp = component.GetComponent<T>();

                // If we didn't find the component
                if (foundComp == null)
                {
                    // Then loop through the transform's children
                    Transform trans = component.GetComponent<Transform>();

                    // Inactive children are included because the transform enumerator returns
                    // every child whatever its active state.
                    foreach (Transform child in trans)
                    {
                        // Recurisve call
                        foundComp = child.GetComponentInChildren<T>(true);

                        // If found, break;
                        if (foundComp != null)
                        {
                            break;
                        }
                    }
                }

                // This is null when neither this object nor any descendant has a T.
                return foundComp;
            }
            else
            {
                // The built-in overload without the flag skips inactive descendants.
                return component.GetComponentInChildren<T>();
            }
        }
    }

    /// <summary>Gets a Component in the all chidren, children gameObjects</summary>
    /// <typeparam name="T">The generic type to find</typeparam>
    /// <param name="gameObject">The gameObejct component to find child Components in</param>
    /// <param name="includeInactive">Set to true if you want to include inactive gameObjects</param>
    /// <returns>Returns the found component or null</returns>
    public static T GetComponentInChildren<T>(this GameObject gameObject, bool includeInactive) where T : Component
    {
        // Same as the Component overload, but starting from a GameObject.
        if (gameObject == null)
        {
            return null;
        }
        else
        {
            // Depth first, this object first, inactive children included.
            if (includeInactive)
            {
                // Check in this transform first
                T foundComp = gameObject.GetComponent<T>();

                // If we didn't find the component
                if (foundComp == null)
                {
                    // Then loop through the transform's children
                    Transform trans = gameObject.GetComponent<Transform>();

                    // Each child calls the Component overload, so the recursion continues through
                    // that method.
                    foreach (Transform child in trans)
                    {
                        // Recurisve call
                        foundComp = child.GetComponentInChildren<T>(true);

                        // If found, break;
                        if (foundComp != null)
                        {
                            break;
                        }
                    }
                }

                // This is null when no match is found in the whole subtree.
                return foundComp;
            }
            else
            {
                // Inactive children are skipped here.
                return gameObject.GetComponentInChildren<T>();
            }
        }
    }

    /// <summary>Gets a component in the parent of hierarchy</summary>
    /// <typeparam name="T">The generic type of the component to find</typeparam>
    /// <param name="component">The component to find parent Components in</param>
    /// <param name="includeInactive">Set to true if you want to include inactive gameObjects</param>
    /// <returns>Returns the foundComponent or null</returns>
    public static T GetComponentInParent<T>(this Component component, bool includeInactive) where T : Component
    {
        // The Unity null check also treats a destroyed component as null.
        if (component == null)
        {
            return null;
        }
        else
        {
            // The search walks up from this object to the root and returns the nearest match,
            // whatever the active state.
            if (includeInactive)
            {
                // Look in this component first
                T foundComp = component.GetComponent<T>();

                // If we couldn't find it
                if (foundComp == null)
                {
                    // Loop through all of the component's parents
                    Transform trans = component.GetComponent<Transform>().parent;
                    // The loop ends at the root, whose parent is null.
                    while (trans != null)
                    {
                        // Find the component
                        foundComp = trans.GetComponent<T>();

                        // If found, break
                        if (foundComp != null)
                        {
                            break;
                        }

                        // Moving one level up each pass means a hierarchy of depth d is checked in
                        // at most d steps.
                        trans = trans.parent;
                    }
                }

                // This is null when no ancestor, including this object, has a T.
                return foundComp;
            }
            else
            {
                // The built-in version without the flag skips inactive ancestors.
                return component.GetComponentInParent<T>();
            }
        }
    }

    /// <summary>Gets a component in the parent of hierarchy</summary>
    /// <typeparam name="T">The generic type of the component to find</typeparam>
    /// <param name="gameObject">The gameObject component to find parent Components in</param>
    /// <param name="includeInactive">Set to true if you want to include inactive gameObjects</param>
    /// <returns>Returns the foundComponent or null</returns>
    public static T GetComponentInParent<T>(this GameObject gameObject, bool includeInactive) where T : Component
    {
        // Same as the Component overload, but starting from a GameObject.
        if (gameObject == null)
        {
            return null;
        }
        else
        {
            // The search walks from this object up to the root and returns the nearest T.
            if (includeInactive)
            {
                // Look in this component first
                T foundComp = gameObject.GetComponent<T>();

                // If we couldn't find it
                if (foundComp == null)
                {
                    // Loop through all of the component's parents
                    Transform trans = gameObject.GetComponent<Transform>().parent;
                    // The loop stops at the root.
                    while (trans != null)
                    {
                        // Find the component
                        foundComp = trans.GetComponent<T>();

                        // If found, break
                        if (foundComp != null)
                        {
                            break;
                        }

                        // Move up one level each time through the loop.
                        trans = trans.parent;
                    }
                }

                // This is null when nothing is found up to the root.
                return foundComp;
            }
            else
            {
                // Inactive ancestors are skipped by this built-in call.
                return gameObject.GetComponentInParent<T>();
            }
        }
    }

    /// <summary>Gets a component component of the same parent as this transform.</summary>
    /// <typeparam name="T">The generic type of the component to find</typeparam>
    /// <param name="component">The component to start at</param>
    /// <param name="includeSelf">Set to true to include the self transform. False to not.</param>
    /// <returns>Returns the found component or null</returns>
    public static T GetComponentInSiblings<T>(this Component component, bool includeSelf) where T : Component
    {
        // The Unity null check also treats a destroyed component as null.
        if (component == null)
        {
            return null;
        }
        else
        {
            // Store the current transform and its parent
            Transform trans = component.transform;
            // A root object has no parent, and then no sibling is searched.
            Transform parent = trans.parent;

            // This stays null if there are no siblings or none of them has a T.
            T comp = null;

            // Cycle through the siblings children
            for (int i = 0; parent != null && i < parent.childCount; i++)
            {
                // Get the child at location i
                Transform child = parent.GetChild(i);

                // If includeSelf is false, we don't want to search on ourselves
                if (child == trans && !includeSelf)
                {
                    // Skipping self only happens when includeSelf is false; otherwise this object
                    // can be returned if it comes first in sibling order.
                    continue;
                }

                // Get the component
                comp = child.GetComponent<T>();

                // If we found the child component, break
                if (comp != null)
                {
                    // The first match in sibling order wins.
                    break;
                }
            }

            // Only GetComponent on each sibling is used, so components further down inside a
            // sibling are never found.
            return comp;
        }
    }
    #endregion


    #region Managers
    /// <summary>Invokes a method by name using reflection.</summary>
    /// <param name="obj">The object to use reflection to call on</param>
    /// <param name="methodName">The name of the method to call</param>
    public static bool InvokeMethod(object obj, string methodName)
    {
        // Passing null gives an empty argument list, so this only matches a method with no
        // parameters.
        return InvokeMethod(obj, methodName, null);
    }

    /// <summary>Invokes a method by name using reflection.</summary>
    /// <param name="obj">The object to use reflection to call on</param>
    /// <param name="methodName">The name of the method to call</param>
    /// <param name="parameters">The parameters for the method if any</param>
    public static bool InvokeMethod(object obj, string methodName, params object[] parameters)
    {
        // The return value is thrown away; only whether the call was made is reported.
        object returnObj = null;

        // The return value is discarded and only the found flag is passed back.
        return InvokeMethod(obj, methodName, out returnObj, parameters);
    }

    /// <summary>Invokes a method by name using reflection.</summary>
    /// <param name="obj">The object to use reflection to call on</param>
    /// <param name="methodName">The name of the method to call</param>
    /// <param name="returnObj">Returns an object if the return type is an object</param>
    public static bool InvokeMethod(object obj, string methodName, out object returnObj)
    {
        // This overload uses object as T, so the cast inside never fails.
        return InvokeMethod<object>(obj, methodName, out returnObj);
    }

    /// <summary>Invokes a method by name using reflection.</summary>
    /// <param name="obj">The object to use reflection to call on</param>
    /// <param name="methodName">The name of the method to call</param>
    /// <param name="parameters">The parameters for the method if any</param>
    /// <param name="returnObj">Returns an object if the return type is an object</param>
    public static bool InvokeMethod(object obj, string methodName, out object returnObj, params object[] parameters)
    {
        // Passing object as T lets any return value, including null, through the cast.
        return InvokeMethod<object>(obj, methodName, out returnObj, parameters);
    }

    /// <summary>Invokes a method by name using reflection.</summary>
    /// <param name="obj">The object to use reflection to call on</param>
    /// <param name="methodName">The name of the method to call</param>
    /// <param name="returnObj">Returns an object if the return type is an object</param>
    public static bool InvokeMethod<T>(object obj, string methodName, out T returnObj)
    {
        // Passing null here means the method is called with no arguments.
        return InvokeMethod<T>(obj, methodName, out returnObj, null);
    }

    /// <summary>Invokes a method by name using reflection.</summary>
    /// <param name="obj">The object to use reflection to call on</param>
    /// <param name="methodName">The name of the method to call</param>
    /// <param name="parameters">The parameters for the method if any</param>
    /// <param name="returnObj">Returns an object if the return type is an object</param>
    public static bool InvokeMethod<T>(object obj, string methodName, out T returnObj, params object[] parameters)
    {
        // returnObj is set first so it has a value on every path, including the early false
        // returns.
        returnObj = default(T);

        // A null target returns false instead of throwing.
        if (obj == null)
        {
            return false;
        }
        else
        {
            // GetType returns the runtime type, so methods declared on a subclass are found as
            // well as those on the declared type.
            System.Type objType = obj.GetType();
            // GetMethod by name alone throws AmbiguousMatchException when the name is overloaded.
            // Static methods are not found because only the Instance flag is given.
            MethodInfo info = objType.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if (info != null)
            {
                // Exceptions thrown by the target method come back wrapped in
                // TargetInvocationException. A return value that is not a T makes the cast throw,
                // and a void method returns null, which fails the cast for a value-type T.
                returnObj = (T)info.Invoke(obj, parameters);
                // True means the method was found and run without throwing; it says nothing about
                // what the method returned.
                return true;
            }
            else
            {
                // False means no instance method with this name exists on the runtime type.
                return false;
            }
        }
    }
    #endregion


    #region Canvas
    /// <summary>Gets a Vector3 from world position to canvas position</summary>
    /// <param name="canvas">The canvas</param>
    /// <param name="worldPosition">The world position</param>
    /// <param name="camera">The camera</param>
    public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 worldPosition, Camera camera)
    {
        // If camera is null, use Camera.main
        if (camera == null)
        {
            // Camera.main can also be null when no camera is tagged MainCamera, so the call below
            // would then throw.
            camera = Camera.main;
        }

        // Constrain the world position to a single pixel on the canvas
        Vector3 viewPos = camera.WorldToViewportPoint(worldPosition);
        // The result is only right when the canvas rect is centred on its pivot, since the offset
        // below assumes the origin is at the middle.
        RectTransform rectTrans = canvas.GetComponent<RectTransform>();

        // The viewport value from 0 to 1 is turned into an offset from the canvas centre. On a
        // canvas 800 wide, x 0.75 gives 600 minus 400, which is 200.
        return new Vector2((viewPos.x * rectTrans.sizeDelta.x) - (rectTrans.sizeDelta.x * 0.5f), (viewPos.y * rectTrans.sizeDelta.y) - (rectTrans.sizeDelta.y * 0.5f));
    }

    /// <summary>Gets a Vector3 from world position to canvas position</summary>
    /// <param name="canvas">The canvas</param>
    /// <param name="worldPosition">The world position</param>
    public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 worldPosition)
    {
        // Passing a null camera makes the overload above use Camera.main.
        return canvas.WorldToCanvas(worldPosition, null);
    }
    #endregion


    #region Value Conversions
    /// <summary>Lerps a float from one range to another</summary>
    /// <param name="value">The value you want to convert from one range to another</param>
    /// <param name="originalMin">The original range's minimum</param>
    /// <param name="originalMax">The original range's maximum</param>
    /// <param name="newMin">The new range's minimum</param>
    /// <param name="newMax">The new range's maximum</param>
    public static float ConvertRange(this float value, float originalMin, float originalMax, float newMin, float newMax)
    {
        // Example: 5 in the range 0 to 10 maps to 50 in the range 0 to 100. When originalMin
        // equals originalMax the float division gives infinity or NaN and does not throw; values
        // outside the range are not clamped.
        return newMin + (value - originalMin) * ((newMax - newMin) / (originalMax - originalMin));
    }
    #endregion



    /// <summary>
    /// The FieldInfo is cached on first use so the reflection lookup is done only once.
    /// </summary>
    private static FieldInfo draggingFieldInfo;

    public static bool IsDragging(this ScrollRect scrollRect)
    {
        // The Unity bool conversion makes a destroyed ScrollRect report false as well.
        if (!scrollRect)
        {
            return false;
        }
        else
        {
            // The field is looked up lazily on the first call and reused afterwards.
            if (draggingFieldInfo == null)
            {
                // This reads a private field of ScrollRect by its exact name; if that name
                // changes, GetField returns null.
                draggingFieldInfo = typeof(ScrollRect).GetField("m_Dragging", BindingFlags.NonPublic | BindingFlags.Instance);
            }

            // A null FieldInfo makes this call throw NullReferenceException.
            return (bool)draggingFieldInfo.GetValue(scrollRect);
        }
    }
}
