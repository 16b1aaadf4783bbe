using UnityEngine;

using System;

/// <summary>
/// A class used to load resources of any type by their full path
/// </summary>
[Serializable]
public class ResourceReference
{
    /// <summary>The resources directory name</summary>
    private const string ResourcesString = "Resources/";

    /// <summary>The full path of the resource</summary>
    [SerializeField]
    [HideInInspector]
    private string path;

    /// <summary>Creats a new ResourceReference</summary>
    public ResourceReference()
    {
        // An empty path makes ResourcePath empty as well.
        path = string.Empty;
    }

    /// <summary>
    /// Returns the full path as it appears in the inspector
    /// with the Assets directory name
    /// </summary>
    public string FullPath
    {
        // FullPath returns the stored path unchanged.
        get
        {
            return path;
        }
    }

    /// <summary>
    /// Returns the resource path with which the Resources
    /// class uses to load it
    /// </summary>
    public string ResourcePath
    {
        // The path is worked out again on every call and is not cached.
        get
        {
            return GetResourcePath(path);
        }
    }

    /// <summary>
    /// Loads the Object
    /// </summary>
    public UnityEngine.Object Load()
    {
        // Resources.Load returns null when nothing is found at the path.
        return Resources.Load(ResourcePath);
    }

    /// <summary>
    /// Loads the Object
    /// </summary>
    public UnityEngine.Object Load(Type type)
    {
        return Resources.Load(ResourcePath, type);
    }

    /// <summary>
    /// Loads the Object
    /// </summary>
    public T Load<T>() where T : UnityEngine.Object
    {
        return Resources.Load<T>(ResourcePath);
    }

    /// <summary>
    /// Asynchronously loads the Object
    /// </summary>
    public ResourceRequest LoadAsync()
    {
        // Async loads give back a ResourceRequest; its asset is null when nothing is found.
        return Resources.LoadAsync(ResourcePath);
    }

    /// <summary>
    /// Asynchronously loads the Object
    /// </summary>
    public ResourceRequest LoadAsync(Type type)
    {
        return Resources.LoadAsync(ResourcePath, type);
    }

    /// <summary>Returns the resource path</summary>
    public override string ToString()
    {
        // ToString gives the Resources-relative path, not the full asset path.
        return ResourcePath;
    }

    /// <summary>
    /// Extracts the resource path from the asset path
    /// </summary>
    private static string GetResourcePath(string assetPath)
    {
        // A path without the folder marker gives an empty string.
        string resourcePath = string.Empty;

        // The search is case sensitive and needs the trailing slash.
        if (assetPath.Contains(ResourcesString))
        {
            // LastIndexOf uses the innermost Resources folder. For "Assets/Resources/UI/Icon.png"
            // the cut is at index 17, leaving "UI/Icon.png".
            int find = assetPath.LastIndexOf(ResourcesString) + ResourcesString.Length;
            resourcePath = assetPath.Remove(0, find);
            // The extension is removed from the last dot onward; a name with no dot is kept whole.
            int loc = resourcePath.LastIndexOf('.');
            // Any dot in a folder name further up the path is left alone, because only the last
            // dot is used.
            if (loc >= 0)
            {
                resourcePath = resourcePath.Remove(loc);
            }
        }

        return resourcePath;
    }
}
