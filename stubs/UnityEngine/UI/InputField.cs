// Stand-in for Unity's UnityEngine.UI.InputField: the text typed into a field, as a plain value
// (no keyboard); the game only holds it.
namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[SerializeField]
		private string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
