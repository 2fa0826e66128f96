/*
 * Holds inspector-edited run mode settings. Each mode has its parts, and each part has obstacle
 * prefabs and spacing bounds. A component exposes the array of modes.
 */
using UnityEngine;

#region InfoRunPart
[System.Serializable]
public class InfoRunPart
{
    public int length;
    public GameObject[] obstacles;

    public bool random = true;

    public int minSpace = 20;
    public int maxSpace = 100;
}
#endregion

#region InfoRunMode
[System.Serializable]
public class InfoRunMode
{
    public string name;

    public UIAtlas atlas;
    public string icon;

    public AudioClip bgMusic;

    public InfoRunPart[] parts;

    public int minPowerUpSpace = 150;
    public int minHazardSpace = 150;

    /// <summary>
    /// Range keeps inspector editing of these chances between 0 and 1.
    /// </summary>
    [Range(0,1)] public float enemyProb = 0.75f;
    [Range(0,1)] public float powerUpProb = 0.75f;
    [Range(0,1)] public float hazardProb = 0.75f;
}
#endregion

public class DataRunMode : MonoBehaviour
{
    public InfoRunMode[] infos;
}
