/*
 * Moves a transform across the XZ plane from 2D move input, mapping input y to world z and scaling
 * by Speed. FixedUpdate applies the stored velocity each physics step.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PrototypePlayerMove : MonoBehaviour
{
    [SerializeField]
    private Transform Transform;

    [SerializeField]
    private float Speed = 3.5f;

    private Vector3 Velocity = Vector3.zero;
    public void OnMove(InputAction.CallbackContext ctx)
    {
        var mov = ctx.ReadValue<Vector2>();

        Velocity.x = mov.x;
        Velocity.z = mov.y;

        Velocity *= Speed;
    }

    void FixedUpdate()
    {
        Transform.position += Velocity * Time.deltaTime;
    }
}
