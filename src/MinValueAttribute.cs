/*
 * Property attribute carrying one float minimum, set once and read through Value.
 */
using UnityEngine;

public class MinValueAttribute : PropertyAttribute
{
    private float value;

    public MinValueAttribute(float value)
    {
        this.value = value;
    }

    public float Value
    {
        get { return value; }
    }
}
