/*
 * Holds one executed trade with its portfolio, security, price, amount, order number and trade
 * number. Three orderings are offered: CompareTo sorts newest first, time_comparer sorts oldest
 * first by datetime, and num_comparer sorts by ascending tradeno.
 */
using System;
using System.Collections.Generic;

namespace PelteTra
{
  public struct MyTrade : IComparable<MyTrade>
  {
    public enum TradeAction {
    	ST_TRADE_ACTION_BUY           = 1,
    	ST_TRADE_ACTION_SELL          = 2,
    	ST_TRADE_ACTION_SELL_SHORT    = 3,
    	ST_TRADE_ACTION_CLOSE_SHORT   = 4
  	}
    private struct TimeComparer : IComparer<MyTrade> { public int Compare(MyTrade x, MyTrade y) { return DateTime.Compare(x.datetime, y.datetime); } }
    private struct NumComparer : IComparer<MyTrade> { public int Compare(MyTrade x, MyTrade y) { return x.tradeno.CompareTo(y.tradeno); } }
    /// <summary>
    /// Shared instances; the comparers keep no state, so one copy serves every caller.
    /// </summary>
    public static readonly IComparer<MyTrade> time_comparer = new TimeComparer();
    public static readonly IComparer<MyTrade> num_comparer = new NumComparer();
    public string portfolio { get; set; }
    public string exchange { get; set; }
    public string security { get; set; }
    /// <summary>
    /// Stored as an int rather than TradeAction, so comparing it with that enum needs a cast.
    /// </summary>
    public int action { get; set; }
    public double price { get; set; }
    public double amount { get; set; }
    public DateTime datetime { get; set; }
    public long orderno { get; set; }
    public long tradeno { get; set; }
    public int CompareTo(MyTrade other) { return -datetime.CompareTo(other.datetime); }

  };
}
