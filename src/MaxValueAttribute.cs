/*
 * Property attribute carrying one float maximum, set once and read through Value.
 */
using UnityEngine;

public class MaxValueAttribute : PropertyAttribute
{
    private float value;

    public MaxValueAttribute(float value)
    {
        this.value = value;
    }

    public float Value
    {
        get { return value; }
    }
}
