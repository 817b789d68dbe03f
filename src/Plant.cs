using UnityEngine;

public class Plant : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Lower objects draw in front: sorting order falls by 100 per world unit of height, offset
        // by -65 to stay behind characters at the same y.
        GetComponent<SpriteRenderer>().sortingOrder = Mathf.RoundToInt(transform.position.y * 100) * -1 - 65;
    }
}
