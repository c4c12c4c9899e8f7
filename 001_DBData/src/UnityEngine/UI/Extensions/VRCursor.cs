/*
 * Moves a cursor object each frame to the scaled mouse position and forwards pointer enter, exit
 * and submit events to VRInputModule, with trigger contacts deciding which collider is under the
 * cursor.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/VR Cursor")]
    public class VRCursor : MonoBehaviour
    {
        public float xSens;
        public float ySens;

        /// <summary>
        /// Last collider entered; a click submits to it, and it is cleared only when that same
        /// collider exits.
        /// </summary>
        private Collider currentCollider;

        // Update is called once per frame
        void Update()
        {
            Vector3 newPosition = new Vector3();
            newPosition.x = (Input.mousePosition.x * xSens);
            // Y is scaled, then shifted down by one; for example, mouse y 300 with ySens 0.01
            // gives 3 - 1 = 2.
            newPosition.y = ((Input.mousePosition.y * ySens) - 1);
            newPosition.z = this.transform.position.z; ;
            this.transform.position = newPosition;
            VRInputModule.cursorPosition = this.transform.position;
            if (Input.GetMouseButtonDown(0))
            {
                if (currentCollider)
                    VRInputModule.PointerSubmit(currentCollider.gameObject);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            VRInputModule.PointerEnter(other.gameObject);
            currentCollider = other;
        }
        private void OnTriggerExit(Collider other)
        {
            VRInputModule.PointerExit(other.gameObject);
            if (currentCollider == other)
                currentCollider = null;
        }
    }
}
