/*
 * Records a closed position: amount, buy and sell prices, the buy and sell order numbers and a
 * time.
 */
using System;

namespace PelteTra
{
  public struct ClosePos
  {
    public string exchange { get; set; }
    public string security { get; set; }
    public double amount { get; set; }
    public double priceBuy { get; set; }
    public double priceSell { get; set; }
    public DateTime postime { get; set; }
    public long buyOrder { get; set; }
    public long sellOrder { get; set; }
  }
}
