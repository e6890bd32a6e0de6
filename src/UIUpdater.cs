/*
 * Each frame writes GameController's death and water counts into the assigned text fields.
 */
using TMPro;
using UnityEngine;

public class UIUpdater : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI deaths;
    [SerializeField] private TextMeshProUGUI water;

    private void Update()
    {
        // The null checks let one updater serve a UI that shows only one of the two labels.
        if (deaths != null)
        {
            deaths.text = GameController.Instance.GetDeaths().ToString();
        }

        if (water != null)
        {
            water.text = GameController.Instance.GetWaterCount().ToString();
        }
    }
}
