/*
 * Loads the Menu scene when Cancel is pressed or this object's collider is clicked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Controls : MonoBehaviour
{
    void Update()
    {
         if (Input.GetButtonDown("Cancel"))
        {
            SceneManager.LoadScene("Menu");
        }
    }

    void OnMouseDown()
    {
        SceneManager.LoadScene("Menu");
    }
}
