using UnityEngine;

[ExecuteAlways]
public class Impostor : MonoBehaviour
{
    [SerializeField] private SpriteRenderer parent;

    Changer changer;

    private SpriteRenderer _sr;

    private void Awake()
    {
        
    }

    // Start is called before the first frame update
    void Start()
    {
        // In play mode the imposter hides itself, yet the code below still runs and copies its
        // sprite and final values onto the parent Changer.
        if (Application.isPlaying)
        {
            gameObject.SetActive(false);
        }

        _sr = GetComponent<SpriteRenderer>();

        _sr.sprite = parent.sprite;

        changer = parent.gameObject.GetComponent<Changer>();
        changer.finalPosition = transform.localPosition;
        // The imposter's scale is copied as is, as the Changer's Start does, so a Start that runs
        // again gives the same finalScale.
        changer.finalScale = transform.localScale;
        changer.finalRotation = transform.rotation.eulerAngles.z;
    }

    // Update is called once per frame
    void Update()
    {
        if (Application.isPlaying)
        {
            gameObject.SetActive(false);
            return;
        }
    }
}
