/*
 * Shows the current cash king (cash, shortened upper-case name and picture) and animates a swap
 * when the king changes. SetupNextCashKing stores the incoming king and updates the fields at once
 * if the id matches the stored one or none was stored. Otherwise it waits for ChangeCashKing,
 * which plays the hide animation and updates the fields after one second.
 */
using UnityEngine;

public class CashKingSocialHUD : SocialHUDHandler
{
	[SerializeField] Animator m_animator;
	DBData.CashKing m_nextCashKing;

	bool m_hasChanged;

	public void SetupNextCashKing(DBData.CashKing cashKing)
	{
		if(m_nextCashKing == null)
		{
			m_hasChanged = false;
		}
		else
		{
			// A change counts only when the id differs from the king stored by the previous call.
			m_hasChanged = cashKing.Id != m_nextCashKing.Id;
		}
		m_nextCashKing = cashKing;
		if(!m_hasChanged)
		{
			ChangeInfoToNextCashKing();
		}
		
	}

	public void ChangeCashKing()
	{
		if(m_hasChanged)
		{
			SoundManager.instance.PlaySoundEffect("Play_ChangeCashKingHide");
			m_animator.SetTrigger("changeCashKing");
			m_hasChanged = false;
			// The 1 second delay lets the hide animation play before the name, cash and picture
			// switch.
			this.ExecuteDelayed(ChangeInfoToNextCashKing, 1f);
		}
	}

	void ChangeInfoToNextCashKing()
	{
			userCash.text = NumberFormatter.ToFormattedString(m_nextCashKing.Cash);
			userName.text = NameFormatter.SupressLastName(m_nextCashKing.SocialInfo.DisplayName.EncodeGS()).ToUpper(); 
			userPicture.GetUserPicture(m_nextCashKing.SocialInfo, m_nextCashKing.PurchasesInfo);
	}

	public void HideCashKing()
	{
		m_animator.SetTrigger("Hide");
	}

	public void ShowCashKing()
	{
		m_animator.SetTrigger("Show");
	}
}
