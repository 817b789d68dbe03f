/*
 * Clicking loads the scene named in scene; hovering sets both tagged fists to the position named
 * in direction.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuButton : MonoBehaviour
{
    public string scene;
    public string direction;

    void OnMouseDown()
    {
        SceneManager.LoadScene(scene);
    }

    void OnMouseOver()
    {
        GameObject.FindGameObjectWithTag("RightHand").GetComponent<Fist>().SetPosition(direction);
        GameObject.FindGameObjectWithTag("LeftHand").GetComponent<Fist>().SetPosition(direction);
    }
}
