/*
 * Holds one purchasable currency pack: its size tier, base amount, bonus amount and store product
 * id, all set once by the constructor.
 */
using UnityEngine;

public class CurrencyPackTuningData
{
	public CurrencyPackTuningData(CurrencyTuningData.CurrencyPackSize size, int amount, int bonusAmount, string productId)
	{
		this.Size = size;
		this.Amount = amount;
		this.ExtraBonusAmount = bonusAmount;
		this.ProductId = productId;
	}
	public CurrencyTuningData.CurrencyPackSize Size { get; private set; }
	public int Amount { get; private set; }
	public int ExtraBonusAmount { get; private set; }
	public string ProductId { get; private set; }

	/// <summary>
	/// Base plus bonus, e.g. 500 + 50 gives 550.
	/// </summary>
	public int TotalPackAmount { get { return Amount + ExtraBonusAmount; } }
}
