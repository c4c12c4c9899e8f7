// Stand-in for Unity UI Extensions' VRInputModule (namespace UnityEngine.UI.Extensions), which
// the game's VRCursor feeds: it keeps the cursor position and the object under the cursor. There
// is no VR device here, so nothing ever moves the cursor.
namespace UnityEngine.UI.Extensions
{
	public class VRInputModule : MonoBehaviour
	{
		public static Vector3 cursorPosition;

		/// <summary>
		/// The object the cursor is over, or null.
		/// </summary>
		public static GameObject targetObject;

		public static void PointerEnter(GameObject obj)
		{
			targetObject = obj;
		}

		public static void PointerExit(GameObject obj)
		{
			if (targetObject == obj)
			{
				targetObject = null;
			}
		}

		/// <summary>
		/// A submit on an object presses its Button, if it has one.
		/// </summary>
		public static void PointerSubmit(GameObject obj)
		{
			Button button = obj.GetComponent<Button>();
			if (button != null)
			{
				button.onClick.Invoke();
			}
		}
	}
}
