using UnityEngine;

/// <summary>
/// A cloud drifting across the sky; it leaves once it is past the despawn limit.
/// </summary>
public class Cloud : MonoBehaviour
{
    private float speed;
    private Vector2 direction;
    private float limitX;

    public void SetSprite(Sprite sprite)
    {
        GetComponent<SpriteRenderer>().sprite = sprite;
    }

    public void StartMoving(float speed, Vector2 direction, float limitX)
    {
        this.speed = speed;
        this.direction = direction;
        this.limitX = limitX;
    }

    private void Update()
    {
        transform.position += (Vector3)(direction * speed * Time.deltaTime);

        if (Mathf.Abs(transform.position.x) > limitX)
        {
            Destroy(gameObject);
        }
    }
}
