/*
 * Names an exchange with a description and a code.
 */
namespace PelteTra
{
  public struct Exchange
  {
    public string name { get; set; }
    public string description { get; set; }
    public string code { get; set; }
  }
}
