/*
 * Describes a tradable instrument and gives each instance its own number format for its prices.
 * That format groups digits with a space and shows no decimals by default. Format hands out that
 * same object, so a later change to decimals shows up in any formatting done through it.
 */
using System;
using System.Globalization;
namespace PelteTra
{
  public sealed class Security
  {
    public enum SecurityStatus { ACTIVE, STOP}
    /// <summary>
    /// With decimals set to 2, formatting 1234567.891 with "N" and Format gives "1 234 567.89". The
    /// decimal separator keeps the NumberFormatInfo default.
    /// </summary>
    private readonly NumberFormatInfo m_Format = new NumberFormatInfo() { NumberGroupSeparator = " ", NumberDecimalDigits = 0 };
    public string exchange_name { get; set; }
		public string currency_name { get; set; }
    public string security_type { get; set; }
    public string code { get; set; }
    public string tiker { get; set; }
    public string short_name { get; set; }
    public string latin_name { get; set; }
    public SecurityStatus status { get; set; }
    public bool marginal { get; set; }
    public long lot_size { get; set; }
		public long face_value { get; set; }
    public DateTime maturity { get; set; }
    public double strike { get; set; }
    public double punkt { get; set; }
    public double step { get; set; }
    public IFormatProvider Format
    {
      get
      {
        return m_Format;
      }
    }
    /// <summary>
    /// Writes straight into this security's own format object; a negative or too large value
    /// makes NumberFormatInfo throw.
    /// </summary>
    public int decimals
    {
      get
      {
        return m_Format.NumberDecimalDigits;
      }
      set
      {
        m_Format.NumberDecimalDigits = value;
      }
    }
  }
}
