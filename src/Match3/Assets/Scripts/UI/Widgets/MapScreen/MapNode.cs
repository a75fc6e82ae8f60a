/*
 * One map entry, either a level or a gate, with its type and level index fixed at construction and
 * a button widget that can be assigned later.
 */
using System;

public class MapNode
{
    public enum NodeType
    {
        Level,
        Gate
    }

    public MapNode(NodeType type, int levelIndex)
    {
        Type = type;
        LevelIndex = levelIndex;
    }

    public NodeType Type { get; private set; }

    public int LevelIndex { get; private set; }

    public LevelSelectButtonWidget UiWidget { get; set; }
}
