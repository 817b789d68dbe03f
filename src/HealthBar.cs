/*
 * Shows the player's health as a row of icons, one child of this object per icon, with each icon
 * worth 3 points: a full icon uses the gold sprite, and the last partial icon uses silver for 2
 * points or bronze for 1. Player calls UpdateHealth after each change, and reaching 45 points
 * calls GameManager.Win.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public static HealthBar instance = null;

    [SerializeField] private Sprite healthGold;
    [SerializeField] private Sprite healthSilver;
    [SerializeField] private Sprite healthBronze;

    private List<Transform> healths = new List<Transform>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            healths.Add(transform.GetChild(i));
        }
    }

    public void UpdateHealth(float maxHealth, float health)
    {
        // For health 7, num is ceil(2.33) - 1 = 2 and extra is 1, so icons 0 and 1 are gold, icon
        // 2 is bronze, and the rest are hidden. At health 0, num is -1, so every icon is hidden.
        float num = Mathf.Ceil(health / 3) - 1;
        float extra = health % 3;
        int index = 0;

        foreach (Transform t in healths)
        {
            if (index < num)
            {
                t.GetComponent<SpriteRenderer>().sprite = healthGold;
                t.gameObject.SetActive(true);
            }
            else if (index == num)
            {
                if (extra == 2)
                    t.GetComponent<SpriteRenderer>().sprite = healthSilver;
                else if (extra == 1)
                    t.GetComponent<SpriteRenderer>().sprite = healthBronze;
                else if (extra == 0)
                    t.GetComponent<SpriteRenderer>().sprite = healthGold;

                t.gameObject.SetActive(true);
            }
            else
            {
                t.gameObject.SetActive(false);
            }

            index++;
        }

        // 45 points means 15 full icons.
        if (health == 15 * 3)
        {
            GameManager.instance.Win();
        }
    }
}
