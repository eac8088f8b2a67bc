using UnityEngine;

public class ApplyForceToObjects : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D collision)
    {

        Debug.Log(collision.gameObject.name);
        // Only bodies with a Rigidbody2D get the fixed down-left push. The trigger then destroys
        // itself, so it pushes once.
        if (collision.gameObject.GetComponent<Rigidbody2D>() != null)
        {
            collision.gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(-200,-200));
            Destroy(gameObject);
        }
    }
}
