using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// This class is used to get a list of the nodes we show in the World Map.
// It knows which nodes are for levels and which are for content bundles or giated areas.
// Use this class whenever you need to know the level of a certain node, or you need to 
// figure out what node to show the player at. Don't implement any of this logic yourself!
public class MapNodeList : IEnumerable {
    private readonly List<MapNode> _nodeList = new List<MapNode>();
    
    /// <summary>
    /// maxLevelsToCheckFor caps loop passes, not levels, and gate nodes use up a pass too. The list
    /// also ends at the first level number with no digest.
    /// </summary>
    public MapNodeList(int maxLevelsToCheckFor) {
        List<int> gateLevelIndices = GetGateLevelIndices();
        int currentLevelIndex = 1;
        var levelDigest = MonoSingleton<AppConfig>.Instance.DataManager.LevelDigest;

        // Add nodes based on the level indices - adding a content area between when appropriate
        for (int levelListIndexToCheck = 1; levelListIndexToCheck < maxLevelsToCheckFor; levelListIndexToCheck++) {
            MapNode nodeToAdd;

            // A gate carries the number of the level it comes before. With gates [3] the list is
            // L1, L2, G3, L3, L4.
            bool shouldAddGateAreaNode = gateLevelIndices.Contains(currentLevelIndex);
            // Once the gate is added, the next pass sees a gate as the last node and adds the
            // level, so each gate appears once. A gate at level 1 is never added because the list
            // is still empty.
            bool haveJustAddedALevelNode = (_nodeList.Count > 0 && _nodeList[_nodeList.Count - 1].Type != MapNode.NodeType.Gate);

            // Add a content area node
            if (shouldAddGateAreaNode && haveJustAddedALevelNode) {
                nodeToAdd = new MapNode(MapNode.NodeType.Gate, currentLevelIndex);
            }
            // Add the next level node
            else {
                var digestForCurrentLevel = levelDigest.GetDigestForLevelNumber(currentLevelIndex);
                if (digestForCurrentLevel == null) {
                    break;
                }

                nodeToAdd = new MapNode(MapNode.NodeType.Level, currentLevelIndex);
                currentLevelIndex++;
            }
            _nodeList.Add(nodeToAdd);
        }
    }

    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
    
    public MapNode NodePlayerIsCurrentlyOn {
        get {
            if (_nodeList == null || _nodeList.Count == 0) {
                return null;
            }

            var localPlayer = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData;
            var highestLevelCompleted = localPlayer.HighestLevelCompletedIndex;

            // Check if the levels of the gates and levels add up and return the node we need to be on
            for (int i = 0; i < _nodeList.Count; i++) {
                var node = _nodeList[i];
                // The next level we need to beat
                if (node.Type == MapNode.NodeType.Level && node.LevelIndex > highestLevelCompleted) {
                    return node;
                }
                // The next gate we need to pass
                if (node.Type == MapNode.NodeType.Gate && !localPlayer.HasMetGateCriteria(node.LevelIndex)) {
                    return node;
                }
            }

            // If the player has beaten all gates and levels, return the last one
            return _nodeList[_nodeList.Count - 1];
        }
    }

    /// <summary>
    /// Same search as NodePlayerIsCurrentlyOn but returns a list position. It gives -1 when the
    /// list is empty.
    /// </summary>
    public int NodeIndexToDrawMapLineTo {
        get {
            var localPlayer = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData;
            var highestLevelCompleted = localPlayer.HighestLevelCompletedIndex;

            // Check if the levels of the gates and levels add up and return the node we need to be on
            for (int i = 0; i < _nodeList.Count; i++) {
                var node = _nodeList[i];
                // The next level we need to beat
                if (node.Type == MapNode.NodeType.Level && node.LevelIndex > highestLevelCompleted) {
                    return i;
                }
                // The next gate we need to pass
                if (node.Type == MapNode.NodeType.Gate && !localPlayer.HasMetGateCriteria(node.LevelIndex)) {
                    return i;
                }
            }

            // If the player has beaten all gates and levels, return the last one
            return _nodeList.Count - 1;
        }
    }
    
    /// <summary>
    /// Returns the gate's level number, not a list position. It falls back to currentLevel when
    /// that level is not found or no gate follows it.
    /// </summary>
    public int GetNextGateIndex(int currentLevel) {
        bool foundCurrentLevel = false;
        foreach (MapNode node in _nodeList) {
            // Don't start looking for a gate until we've found the level passed in
            if (!foundCurrentLevel && node.Type == MapNode.NodeType.Level && node.LevelIndex == currentLevel) {
                foundCurrentLevel = true;
            }
            if (!foundCurrentLevel) {
                continue;
            }

            // After we've found the level, find the next gate
            if (node.Type == MapNode.NodeType.Gate) {
                return node.LevelIndex;
            }
        }
        return currentLevel;
    }

    /// <summary>
    /// Level numbers not in the list map to the last node.
    /// </summary>
    public MapNode GetNodeForLevelIndex(int levelIndex) {
        MapNode node = _nodeList.FirstOrDefault(node1 => node1.Type == MapNode.NodeType.Level && node1.LevelIndex == levelIndex);
        if (node == null) {
            if (_nodeList != null && _nodeList.Count > 0) {
                return _nodeList[_nodeList.Count - 1]; // last node (which ends the list)
            }
            return null;
        }

        return node;
    }

    /// <summary>
    /// With gates [5, 10]: level 3 gives 1, levels 5 and 7 give 5, and level 12 gives 10. Last()
    /// throws when no gate keys exist.
    /// </summary>
    public static int GetChapterStartIndex(int levelPlayerIsOn) {
        if (levelPlayerIsOn == 0) {
            return 1;
        }

        // Get the list of level indices where the gates are
        var gateLevelIndices = GetGateLevelIndices();

        // Check if the levels of the gates and levels add up and return the node we need to be on
        for (int i = 0; i < gateLevelIndices.Count; i++) {
            var gateLevel = gateLevelIndices[i];
            if (gateLevel > levelPlayerIsOn) {
                return (i == 0) ? 1 : gateLevelIndices[i - 1];
            }
        }

        // If the player has beaten all levels, return the last one
        return gateLevelIndices.Last();
    }

    private static List<int> GetGateLevelIndices() {
        var gateLevelIndices = new List<int>();
        // Note - gate index starts at 1
        int gateIndex = 1;
        string gateKey = string.Format("gated_level_{0}", gateIndex);
        while (MonoSingleton<AppConfig>.Instance.DataManager.TuningBag.ContainsKey(gateKey)) {
            gateLevelIndices.Add(MonoSingleton<AppConfig>.Instance.DataManager.TuningBag.GetInt(gateKey));
            gateIndex++;
            gateKey = string.Format("gated_level_{0}", gateIndex);
        }
        return gateLevelIndices;
    }

    public IEnumerator<MapNode> GetEnumerator() {
        return _nodeList.GetEnumerator();
    }
}
