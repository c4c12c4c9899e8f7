// Stand-in for Unity's UnityEngine.Font: a named font asset with no glyphs.
namespace UnityEngine
{
	public class Font : Object
	{
		public Font()
		{
		}
	}
}
