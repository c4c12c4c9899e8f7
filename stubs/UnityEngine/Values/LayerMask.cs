// Stand-in for Unity's UnityEngine.LayerMask: layer names. Only Unity's built-in layers have names
// here (no project settings are loaded); any other layer has the empty name, as an unnamed layer does.
namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] s_builtInNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < s_builtInNames.Length ? s_builtInNames[layer] : "";
		}
	}
}
