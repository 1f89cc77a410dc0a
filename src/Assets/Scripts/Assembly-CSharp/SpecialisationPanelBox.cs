/*
 * Holds the data for one box of a specialisation panel: display text and icon, grid position,
 * acquisition state, prerequisite boxes in both directions, the tree it belongs to and its link
 * rectangles.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialisationPanelBox
{
    public SpecialisationType specType;

    public bool placed;

    public int requestedX;

    public int x;

    public int y;

    public Texture2D icon;

    public string name;

    public string effects;

    public string description;

    public string cost;

    public bool acquired;

    public byte status;

    public List<SpecialisationPanelBox> requires;

    public List<SpecialisationPanelBox> requiredFor;

    public SpecialisationPanelBoxTree tree;

    public List<Rect> links;
}
