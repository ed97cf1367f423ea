/*
 * Holds one market snapshot for a security. It covers session prices, the last trade, bid and ask
 * with their volumes, coupon and offer data, go_buy and go_sell, price limits, lot size and step
 * price. Every member is a plain auto-property with no validation.
 */
using System;

namespace PelteTra
{
  public struct Quote
  {
    /// <summary>
    /// Defined here, but status and trading_status are stored as int, so testing them against these
    /// values needs a cast.
    /// </summary>
    public enum QuoteStatus {
      ST_QUOTE_STATUS_OPEN = 0,
      ST_QUOTE_STATUS_DISABLED = 1,
      ST_QUOTE_STATUS_OPENING = 2,
      ST_QUOTE_STATUS_CLOSED = 3,
      ST_QUOTE_STATUS_CLOSING = 4,
      ST_QUOTE_STATUS_SUSPENDED = 5
    }

    public string exchange_name { get; set; }
    public string security_name { get; set; }
    public double open { get; set; }
    public double high { get; set; }
    public double low { get; set; }
    public double close { get; set; }
    public double last { get; set; }
    public double last_volume { get; set; }
    public double volume { get; set; }
    public DateTime datetime { get; set; }
    public double bid { get; set; }
    public double ask { get; set; }
    public double buy_volume { get; set; }
    public double sell_volume { get; set; }
    public double bid_volume { get; set; }
    public double ask_volume { get; set; }
    public double value { get; set; }
    public double open_int { get; set; }
    public double coupon { get; set; }
    public double coupon_value { get; set; }
    public int coupon_period { get; set; }
    /// <summary>
    /// coupon_date and offer_date are longs, not DateTime, and this struct does no conversion on
    /// them.
    /// </summary>
    public long coupon_date { get; set; }
    public double yield { get; set; }
    public long offer_date { get; set; }
    public double offer_price { get; set; }
    public double go_buy { get; set; }
    public double go_sell { get; set; }
    public double bgop { get; set; }
    public double bgonp { get; set; }
    public int status { get; set; }
    public double price_min { get; set; }
    public double price_max { get; set; }
    public int lot_size { get; set; }
    public double step_price { get; set; }
    public int trading_status { get; set; }
  }
}
