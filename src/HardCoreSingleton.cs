/*
 * Keeps one persistent instance per chosen component type. The object stores the
 * assembly-qualified name of one sibling MonoBehaviour type. In Awake, the first object for that
 * type registers in a static dictionary and survives scene loads, while later objects for the same
 * type deactivate and destroy themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[
    AddComponentMenu("HardCore/Misc/Singleton")
]
public sealed class HardCoreSingleton : MonoBehaviour
{
    [
        SerializeField,
        HideInInspector
    ]
    string singletonTypeName;

    Type singletonType;

    static Dictionary<Type, MonoBehaviour> sSingleton = new Dictionary<Type, MonoBehaviour>();

    public Type SingletonType
    {
        get
        {
            // Outside play mode the name is resolved on every read, since Awake has not cached it.
            return Application.isPlaying ?
                singletonType : ConvertSingletonType(singletonTypeName);
        }

        set
        {
            // Only a current candidate or null is accepted; any other type leaves the stored name
            // unchanged.
            if (SingletonTypes.Contains(value) || value == null)
                singletonTypeName = value != null ? value.AssemblyQualifiedName : null;
        }
    }

    public IEnumerable<Type> SingletonTypes
    {
        get
        {
            var behaviourTypes = GetComponents<MonoBehaviour>().Select(b => b.GetType()).ToArray();

            // Candidates exclude this component's own type and any type present more than once on
            // the object.
            return behaviourTypes.Where(bt => bt != GetType() &&
                                      behaviourTypes.Count(bt1 => bt1 == bt) <= 1);
        }
    }

    public Type DefaultSingletonType { get { return SingletonTypes.FirstOrDefault(); } }

    void Reset()
    {
        SingletonType = DefaultSingletonType;
    }

    void Awake()
    {
        singletonType = ConvertSingletonType(singletonTypeName);

        if (!sSingleton.ContainsKey(singletonType))
        {
            sSingleton[singletonType] = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }

    static Type ConvertSingletonType(string typeName)
    {
        return !string.IsNullOrEmpty(typeName) ? Type.GetType(typeName) : null;
    }
}
