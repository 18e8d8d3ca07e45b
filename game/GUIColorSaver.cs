/*
 * Captures GUI.color, contentColor and backgroundColor at construction. The chained setters change
 * them, and Restore puts the captured values back, so GUI drawn between construction and Restore
 * uses temporary colors.
 */
using UnityEngine;

public class GUIColorSaver 
{
    Color color;
    Color contentColor;
    Color backgroundColor;

    public GUIColorSaver()
    {
        color = GUI.color;
        contentColor = GUI.contentColor;
        backgroundColor = GUI.backgroundColor;
    }

    public GUIColorSaver Set(Color color)
    {
        GUI.color = color;
        return this;
    }

    public GUIColorSaver SetContent(Color contentColor)
    {
        GUI.contentColor = contentColor;
        return this;
    }

    public GUIColorSaver SetBack(Color backgroundColor)
    {
        GUI.backgroundColor = backgroundColor;
        return this;
    }

    public void Restore()
    {
        GUI.color = color;
        GUI.contentColor = contentColor;
        GUI.backgroundColor = backgroundColor;
    }
}
