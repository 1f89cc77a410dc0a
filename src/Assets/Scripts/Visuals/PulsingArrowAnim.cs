using UnityEngine;

// moves an object along a set direction for 1 second, then back for a second ( to be used with an indicator arrow for the Phase 2 tutorial)

public class PulsingArrowAnim : MonoBehaviour
{
    public Vector3 direction = new Vector3(1,0,0);
    private float timer = 0;
    private int step = 0;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        // Step 0 moves along direction and step 1 moves back, each for about one second at 0.3
        // times direction per second.
        switch(step)
        {
            case 0:
                // Translate defaults to local space, so direction follows the object's own
                // rotation.
                transform.Translate(direction * Time.deltaTime * 0.3f);
                if (timer >= 1)
                {
                    step = 1;
                    timer = 0;
                }
                break;
            case 1:
                transform.Translate(direction * Time.deltaTime * -0.3f);
                if (timer >= 1)
                {
                    step = 0;
                    timer = 0;
                }
                break;
        }
    }
}
