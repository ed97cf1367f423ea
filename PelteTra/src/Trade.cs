/*
 * Describes one market trade: its buySell direction as a MyOrder.OrderAction, time, price, volume,
 * tradeno and open_int.
 */
using System;

namespace PelteTra
{
  public struct Trade
  {
    public MyOrder.OrderAction buySell { get; set; }

    public string exchange_name { get; set; }
    public string security_name { get; set; }
    public DateTime datetime { get; set; }
    public double price { get; set; }
    public double volume { get; set; }
    public long tradeno { get; set; }
    public double open_int { get; set; }
  }
}
