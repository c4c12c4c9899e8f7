/*
 * Shows a counter as a number followed by a smaller x. It decrements the counter by parsing the
 * displayed text back into an integer.
 */
using UnityEngine;

public class MultipleActionsIndicator : MonoBehaviour
{
	public TMPro.TextMeshProUGUI m_amount;
	public TMPro.TextMeshProUGUI m_amountShadow;

	public void ShowMultiplierCounter(int amount)
	{
		gameObject.Activate();
		m_amount.text = amount.ToString() + "<size=-8>x</size>";
		m_amountShadow.text = amount.ToString() + "<size=-8>x</size>";
	}
	
	public void ReduceValue()
	{
		// The markup suffix is stripped before int.Parse runs; for example, 3 with the suffix
		// becomes 2 with the suffix.
		m_amount.text = (int.Parse(m_amount.text.Replace("<size=-8>x</size>", "")) - 1).ToString() + "<size=-8>x</size>";
		m_amountShadow.text = (int.Parse(m_amountShadow.text.Replace("<size=-8>x</size>", "")) - 1).ToString() + "<size=-8>x</size>";
	}
	
	public void HideIcon()
	{
		gameObject.Deactivate();
	}
}
