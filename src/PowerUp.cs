/*
 * Power-up settings per mode are gathered in an array on a component. A setting converts to true
 * only when its object reference is set.
 */
using UnityEngine;

#region InfoPowerUp
[System.Serializable]
public class InfoPowerUp
{
    public GameObject obj;

    public bool use = true;
    public float duration = 10;
    public int frequency = 10;
    public LORVINEX.Mode mode = LORVINEX.Mode.Run;

    public static implicit operator bool(InfoPowerUp x)
    {
        if (x.obj == null)
            return false;

        return true;
    }
}
#endregion

public class DataPowerUp : MonoBehaviour
{
    public InfoPowerUp[] infos;
}
