/*
 * Places a fist relative to its parent using one of five serialized offsets, chosen by a direction
 * string. Awake starts it at the Down offset.
 */
using UnityEngine;

public class Fist : MonoBehaviour
{
    [SerializeField] private Vector2 dirUp;
    [SerializeField] private Vector2 dirDown;
    [SerializeField] private Vector2 dirLeft;
    [SerializeField] private Vector2 dirRight;
    [SerializeField] private Vector2 dirDead;

    void Awake()
    {
        transform.localPosition = dirDown;
    }
    
    public void SetPosition(string direction)
    {
        // Matching is exact and case-sensitive, and any other string leaves the position
        // unchanged.
        switch (direction)
        {
            case "Up":
                transform.localPosition = dirUp;
                break;
            case "Down":
                transform.localPosition = dirDown;
                break;
            case "Left":
                transform.localPosition = dirLeft;
                break;
            case "Right":
                transform.localPosition = dirRight;
                break;
            case "Dead":
                transform.localPosition = dirDead;
                break;
        }
    }

}
