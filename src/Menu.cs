using UnityEngine;

public class Menu : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Fixes the window at 960x640, since the game's spawn edges and movement limits are
        // derived from the screen size.
        Screen.SetResolution(960, 640, false);
    }
}
