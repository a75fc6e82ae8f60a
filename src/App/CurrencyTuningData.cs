/*
 * Reads coin pack definitions, fixed action prices and per-tool prices from a TuningBag once, in
 * the constructor, and serves them through read-only lookups. Packs go into a list of five entries
 * in the order Small, Medium, Big, Majestic, Intro. The pack lookups scan that list and return the
 * first match, so list order decides ties. Tool prices are keyed by ToolType in a dictionary
 * filled for every value below _MaxTools. Nothing is reloaded after construction, so new tuning
 * needs a new instance.
 */
using System.Collections.Generic;
using Game;

/// <summary>
/// Tuning data for coins
/// Defines how much coins cost and what amounts you get for buying currency packs
/// </summary>
public class CurrencyTuningData
{

    public enum CurrencyPackSize
    {
        None,
        Small,
        Medium,
        Big,
        Majestic,
        Intro
    }

    public CurrencyTuningData(TuningBag bag)
    {
        // Small and Intro are built with a bonus of 0, so their TotalPackAmount equals Amount; the
        // other three packs read an _extra key.
        _currencyPacks.Add(new CurrencyPackTuningData(
                                                      CurrencyPackSize.Small,
                                                      bag.GetInt("currency_pack_amount_small"),
                                                      0,
                                                      bag.GetString("currency_pack_productid_small")
                                                     )
                          );
        _currencyPacks.Add(new CurrencyPackTuningData(
                                                      CurrencyPackSize.Medium,
                                                      bag.GetInt("currency_pack_amount_medium"),
                                                      bag.GetInt("currency_pack_amount_medium_extra"),
                                                      bag.GetString("currency_pack_productid_medium")
                                                     )
                          );
        _currencyPacks.Add(new CurrencyPackTuningData(
                                                      CurrencyPackSize.Big,
                                                      bag.GetInt("currency_pack_amount_big"),
                                                      bag.GetInt("currency_pack_amount_big_extra"),
                                                      bag.GetString("currency_pack_productid_big")
                                                     )
                          );
        _currencyPacks.Add(new CurrencyPackTuningData(
                                                      CurrencyPackSize.Majestic,
                                                      bag.GetInt("currency_pack_amount_majestic"),
                                                      bag.GetInt("currency_pack_amount_majestic_extra"),
                                                      bag.GetString("currency_pack_productid_majestic")
                                                     )
                          );

        _currencyPacks.Add(new CurrencyPackTuningData(
                                                      CurrencyPackSize.Intro,
                                                      bag.GetInt("introductory_package_coins_count"),
                                                      0,
                                                      bag.GetString("special_pack_productid_introductory")
                                                     )
                          );



        ContinuePrice = bag.GetInt("continue_price");
        LivesRefillPrice = bag.GetInt("lives_refill_price");
        GateUnlockPrice = bag.GetInt("gate_unlock_price");
        MonsterBGonePrice = bag.GetInt("monster_b_gone_price");


        // Assumes ToolType values 0 to _MaxTools-1 are contiguous; each value's enum name builds
        // the key, so a member named X is read from tool_price_X.
        for (int i = 0; i < (int)Game.ToolType._MaxTools; ++i)
        {
            ToolType toolId = (ToolType)i;
            int toolPrice = bag.GetInt("tool_price_" + System.Enum.GetName(typeof(ToolType), toolId));
            _toolPrices.Add(toolId, toolPrice);
        }
    }

    public int ContinuePrice { get; private set; }
    public int LivesRefillPrice { get; private set; }
    public int GateUnlockPrice { get; private set; }
    public int MonsterBGonePrice { get; private set; }


    public int GetToolPrice(ToolType toolType)
    {
        // Returns 0 rather than throwing for a tool outside the range the constructor filled.
        if (_toolPrices.ContainsKey(toolType))
            return _toolPrices[toolType];
        return 0;
    }

    public CurrencyPackTuningData GetCurrencyPackTuningData(CurrencyPackSize size)
    {
        // None is never added, so asking for it returns null.
        for (int i = 0; i < _currencyPacks.Count; ++i)
        {
            if (_currencyPacks[i].Size == size)
            {
                return _currencyPacks[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Exact, case-sensitive string match; a product id not among the five packs yields null.
    /// </summary>
    public CurrencyPackTuningData GetCurrencyPackTuningData(string productId)
    {
        for (int i = 0; i < _currencyPacks.Count; ++i)
        {
            if (_currencyPacks[i].ProductId == productId)
            {
                return _currencyPacks[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Picks the pack with the smallest base Amount that still covers the request, ignoring bonus
    /// coins; e.g. amounts 100, 250 and 600 with a request of 200 give the 250 pack. The Intro pack
    /// competes like any other. Returns null when no pack is large enough, and keeps the earlier
    /// pack on equal amounts because the comparison is strict.
    /// </summary>
    public CurrencyPackTuningData GetCheapestCurrencyPackForAmount(int amount)
    {
        CurrencyPackTuningData result = null;

        for (int i = 0; i < _currencyPacks.Count; ++i)
        {
            if (_currencyPacks[i].Amount >= amount)
            {
                if (result == null || _currencyPacks[i].Amount < result.Amount)
                {
                    result = _currencyPacks[i];
                }
            }
        }

        return result;
    }


    private List<CurrencyPackTuningData> _currencyPacks = new List<CurrencyPackTuningData>();
    private Dictionary<ToolType, int> _toolPrices = new Dictionary<ToolType, int>();
}
