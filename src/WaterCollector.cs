/*
 * Sits on the collecting object: when it enters a Water-layer trigger that carries a Water
 * component, it calls that component's CollectWater.
 */
using UnityEngine;
public class WaterCollector : MonoBehaviour
{
    private int waterLayer;

    private void Awake()
    {
        waterLayer = LayerMask.NameToLayer("Water");
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer != waterLayer)
        {
            return;
        }
        
        if (collision.gameObject.TryGetComponent(out Water water))
        {
            water.CollectWater();
        }
    }
}
