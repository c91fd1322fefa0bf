/*
 * Moves a Rigidbody2D from Input System move values and clamps each physics step to a rectangle
 * given through SetLimits.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MovementController : MonoBehaviour
{
    [SerializeField]
    private float moveSpeed = 5f;

    private Vector2 movement;
    private Rigidbody2D rigidBody2D;

    /// <summary>
    /// All four limits stay 0 until SetLimits runs, and until then the clamp holds the body at the
    /// origin.
    /// </summary>
    private float maxX;
    private float maxY;
    private float minX;
    private float minY;

    private void Start()
    {
        rigidBody2D = GetComponent<Rigidbody2D>();
    }

    public void SetLimits(float maxX, float maxY, float minX, float minY)
    {
        this.maxX = maxX;
        this.maxY = maxY;
        this.minX = minX;
        this.minY = minY;
    }

    /// <summary>
    /// OnMove takes an InputValue, which is the form PlayerInput sends in its message mode. It
    /// stores the vector until the next physics step.
    /// </summary>
    public void OnMove(InputValue inputValue)
    {
        movement = inputValue.Get<Vector2>();
    }

    public void FixedUpdate()
    {
        // With moveSpeed 5 and a 0.02 s fixed step, full right input moves the body 0.1 units per
        // step.
        Vector2 targetPos = rigidBody2D.position + movement * moveSpeed * Time.fixedDeltaTime;

        var clampedX = Mathf.Clamp(targetPos.x, minX, maxX);
        var clampedY = Mathf.Clamp(targetPos.y, minY, maxY);

        rigidBody2D.MovePosition(new Vector2(clampedX, clampedY));
    }
}
