/*
 * A spawned obstacle that slides horizontally toward its target's x at a fixed speed and destroys
 * itself once past x = 10 or -10 in its travel direction. On trigger contact it can filter by tag
 * and send a message to the other collider, and it raises OnTriggerEnter. PlayerHit forwards the
 * hit to the road-crossing manager.
 */
using UnityEngine;
using UnityEngine.Events;

public class RoadCrossing_ObstacleNew : MonoBehaviour
{
    [SerializeField] public bool isTargetingLeft;

    [SerializeField] public Transform target;

    [SerializeField] private float moveSpeed;

    public int lines;

    [SerializeField] private UnityEvent OnTriggerEnter;
    [SerializeField] private bool detectByTag;
    [SerializeField] private string tagToDetect;
    [SerializeField] private bool sendMessage;
    [SerializeField] private string messageToSend;

    private void Start()
    {
        var obstacleVisual = GetComponentsInChildren<SpriteRenderer>();
        foreach (var oV in obstacleVisual)
        {
            oV.flipX = isTargetingLeft;
        }
    }

    void Update()
    {
        // The 0.2 check uses the target's full position, so a y offset keeps the move running even
        // after x matches.
        if (Vector2.Distance(transform.position, target.position) > 0.2f)
        {
            // The object keeps its own y and moves only along x.
            transform.position = Vector2.MoveTowards(transform.position, new Vector2(target.position.x, transform.position.y), moveSpeed * Time.deltaTime);
        }
        if (isTargetingLeft && transform.position.x <= -10)
        {
            Destroy(gameObject);
        }
        if (!isTargetingLeft && transform.position.x >= 10)
        {
            Destroy(gameObject);
        }

        Debug.Log($"Rex: Distance: {target.transform.localPosition.x - transform.localPosition.x}");
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // With tag filtering on, any other tag ends the handler before the message or the event.
        if(detectByTag == true && tagToDetect != col.tag)
        {
            return;
        }
        if(sendMessage)
        {
            col.SendMessage(messageToSend);
        }
        OnTriggerEnter?.Invoke();
    }

    public void PlayerHit()
    {
        MiniGame_RoadCrossing.instance.PlayerHit(gameObject);
    }
}
