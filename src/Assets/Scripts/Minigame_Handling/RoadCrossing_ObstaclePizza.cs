/*
 * Shows the pizza sprite only once it is delivered and keeps the table's visibility tied to this
 * component's enabled state. Disabling resets delivery, so later enables start with the sprite
 * hidden.
 */
using UnityEngine;

public class RoadCrossing_ObstaclePizza : MonoBehaviour
{
    [SerializeField] private GameObject table;

    [SerializeField] private bool pizzaDelivered;

    void OnEnable()
    {
        table.gameObject.SetActive(true);
        GetComponent<SpriteRenderer>().enabled = pizzaDelivered;
    }

    public void DeliverPizza()
    {
        pizzaDelivered = true;
        GetComponent<SpriteRenderer>().enabled = pizzaDelivered;
    }

    void OnDisable()
    {
        table.gameObject.SetActive(false);
        pizzaDelivered = false;
        GetComponent<SpriteRenderer>().enabled = pizzaDelivered;
    }
}
