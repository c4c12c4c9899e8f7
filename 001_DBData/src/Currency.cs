using UnityEngine;

/// <summary>
/// Base class for currency instances. Contains a type and funds of said currency.
/// </summary>
public class Currency {

	public CurrencyType currencyType;

	/// <summary>
	/// The funds of this currency.
	/// </summary>
	public double currencyFunds;

	public Currency(CurrencyType currencyType, double currencyFunds = 0) {
		this.currencyType = currencyType;
		this.currencyFunds = currencyFunds;
	}

	public void SubtractFunds(double valueToSubtract) {
		this.currencyFunds -= valueToSubtract;
	}
	
	public void AddFunds(double valueToAdd) {
		this.currencyFunds += valueToAdd;
	}

	public void SetFunds(double valueToSet) {
		this.currencyFunds = valueToSet;
	}

	public void ClearFunds() {
		this.currencyFunds = 0;
	}
}
