/*
 * Groups the bid and ask levels of one security on an exchange.
 */
using System.Collections.Generic;

namespace PelteTra
{
  public class BidaskSnapshot
  {
    public List<BidAsk> snapshot;
    public string exchange;
    public string security;
  }
}
