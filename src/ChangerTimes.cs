using System.Collections.Generic;
using UnityEngine;

public class ChangerTimes : MonoBehaviour
{
    public float changeTime = 5f;
    public float resetTime = 0.2f;

    public static ChangerTimes Instance { get; private set; }

    public List<IChanger> changers = new List<IChanger>();

    /// <summary>
    /// The returned index is the token for Unsubscribe; entries are only set to null, never
    /// removed, so the indices stay valid.
    /// </summary>
    public int Subscribe(IChanger changer)
    {
        changers.Add(changer);
        return changers.Count - 1;
    }

    public void Unsubscribe(int index)
    {
        changers[index] = null;
    }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Unsubscribes the changers of the scene that was left, keeping their slots as Unsubscribe does;
    /// the new scene's subscribe in their Start.
    /// </summary>
    public void OnSceneChange()
    {
        for (int i = 0; i < changers.Count; i++)
        {
            Unsubscribe(i);
        }
    }

    public void WaterCollected()
    {
        // Null entries are unsubscribed slots and are skipped.
        foreach (IChanger changer in changers)
        {
            if (changer != null)
            {
                changer.ResetMovement();
            }
        }
    }
}
