/*
 * Moves a UI element between LeftBorder and RightBorder by a normalised Position, 0 at the left
 * and 1 at the right, while the MoveLeft or MoveRight flag is held.
 */
using UnityEngine;

public class HeartCatcherMover : MonoBehaviour
{
    public float MoveSpeed = 1f;
    public float Position = 0.5f;

    public RectTransform LeftBorder;
    public RectTransform RightBorder;

    private bool doLeft;
    private bool doRight;

    public void Start()
    {
        AlignBorder();
    }
    private void AlignBorder()
    {

        if (LeftBorder)
        {
            // Borders take the mover's anchored y, so lerping between them keeps that y.
            LeftBorder.anchoredPosition = new Vector2(LeftBorder.anchoredPosition.x, this.GetRectTransform().anchoredPosition.y);
        }
        if (RightBorder)
        {
            RightBorder.anchoredPosition = new Vector2(RightBorder.anchoredPosition.x, this.GetRectTransform().anchoredPosition.y);
        }
    }
    public void SetPosition(float position)
    {
        Position = position;
        this.GetRectTransform().anchoredPosition = Vector2.Lerp(LeftBorder.anchoredPosition, RightBorder.anchoredPosition, Position);
    }
    void Update()
    {
        // Holding both directions freezes the mover; holding neither still re-applies the position
        // each frame.
        if (!doLeft || !doRight)
        {
            if (doLeft)
            {
                // Position moves MoveSpeed units per second, so a full crossing takes 1 /
                // MoveSpeed seconds, clamped to 0..1.
                Position = Mathf.Max(Position - (Time.deltaTime * MoveSpeed), 0);
            }

            if (doRight)
            {
                Position = Mathf.Min(Position + (Time.deltaTime * MoveSpeed), 1);
            }

            SetPosition(Position);
        }
    }

    public void MoveLeft(bool flag)
    {
        doLeft = flag;
    }
    public void MoveRight(bool flag)
    {
        doRight = flag;
    }
}
