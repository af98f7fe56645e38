/*
 * Holds a ghost's tint colour and billboard label together as one Inspector-editable value, set by
 * its constructor.
 */
using System;
using UnityEngine;

[Serializable]
public struct GhostStyle
{
    [Tooltip("Body tint. Alpha only works if the ghost material is transparent.")]
    public Color color;
    [Tooltip("Text shown on the billboard above the ghost.")]
    public string label;

    public GhostStyle(Color color, string label)
    {
        this.color = color;
        this.label = label;
    }
}
