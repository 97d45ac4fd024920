/*
 * Keeps a lock-on marker over its target. Each frame it projects the target to the screen,
 * recentres the point on the canvas, and eases the marker's scale toward scale at a rate of 12 per
 * second.
 */
using UnityEngine;

public class lockOnVisual : MonoBehaviour
{
    #region Variables
        public Transform target;
        public Vector3 scale = new Vector3(0.25f,0.25f,0.25f);

        private RectTransform trans;
        private Camera cam;
    #endregion

    #region Main Functions
        void Start()
        {
            cam = FindObjectOfType<Camera>();
            trans = GetComponent<RectTransform>();
        }

        void Update()
        {
            if(target != null)
            {
                Vector3 pos = cam.WorldToScreenPoint(target.position);
                pos = new Vector3(pos.x - Screen.width/2, pos.y - Screen.height/2, pos.z);
                trans.localPosition = pos;
            }
            trans.localScale = Vector3.Lerp(trans.localScale, scale, Time.deltaTime * 12f);
        }
    #endregion
}
