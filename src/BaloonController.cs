/*
 * Shows a named sprite with an optional sound, then destroys the object after an optional lifetime
 * or once it drops below a limit computed from the camera. Initialize sets the sprite and the
 * sound; Update runs both removal checks each frame.
 */
using UnityEngine;

public class BaloonController : MonoBehaviour
{
    private GameObject MainCamera;
    private Camera MainCameraComponent;

    public float Life;

    // Start is called before the first frame update
    void Start()
    {
        MainCamera = GameObject.Find("GameMainCamera");
        MainCameraComponent = MainCamera.GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        // A Life of zero or less disables the timer, leaving only the position check.
        if (Life > 0.0f)
        {
            Life -= Time.deltaTime;
            if (Life <= 0.0f)
            {
                Destroy(gameObject);
                return;
            }
        }
        // Example: a camera at y 0 with aspect 0.5 gives 0 − 6.4 − 1 = −7.4.
        float bottomEdge = MainCameraComponent.transform.position.y - 3.2f / MainCameraComponent.aspect - 1.0f;
        if (transform.position.y < bottomEdge)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Searches the two sheets in order and returns the first sprite with that name, or null if
    /// neither has it.
    /// </summary>
    private Sprite GetSprite(string name)
    {
        string[] Dir = { "10jin_balloon_0", "10jin_balloon_1" };
        foreach (string dir in Dir)
        {
            Sprite[] sprites = Resources.LoadAll<Sprite>("Textures/" + dir);
            foreach (Sprite sp in sprites)
            {
                if (sp.name == name)
                {
                    return sp;
                }
            }
        }
        return null;
    }

    public void Initialize(string name, string sndname)
    {
        GameObject obj = GameObject.Find("GameController");
        GameController gc = obj.GetComponent<GameController>();
        if (sndname != null)
        {
            gc.PlaySound(sndname);
        }
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        sr.sprite = GetSprite(name);
    }
}
