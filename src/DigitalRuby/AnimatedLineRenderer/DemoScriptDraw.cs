/*
 * While the left mouse button is held, each frame turns the cursor into a world point and appends
 * it to the animated line. Holding R instead asks the line to reset after half a second.
 */
using UnityEngine;

namespace DigitalRuby.AnimatedLineRenderer
{
    public class DemoScriptDraw : MonoBehaviour
    {
        public AnimatedLineRenderer AnimatedLine;

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (AnimatedLine == null)
            {
                return;
            }
            if (Input.GetMouseButton(0))
            {
                Vector3 pos = Input.mousePosition;
                // The line's own z is used as the depth, so the point lands on the line's plane.
                pos = CameraAnimManager.GetCamera().ScreenToWorldPoint(new Vector3(pos.x, pos.y, AnimatedLine.transform.position.z));
                AnimatedLine.Enqueue(pos);
            }
            else if (Input.GetKey(KeyCode.R))
            {
                AnimatedLine.ResetAfterSeconds(0.5f);
            }
        }
    }
}
