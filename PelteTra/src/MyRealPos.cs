/*
 * Holds the amount held in one security on an exchange.
 */
namespace PelteTra
{
  public struct MyRealPos
  {
    public string exchange { get; set; }
    public string security { get; set; }
    public double amount { get; set; }


  };
}
