/*
 * Exception type for this library, with or without a message.
 */
using System;

namespace PelteTra
{
  public class PelteTraException : Exception
  {
    public PelteTraException() { }
    public PelteTraException(string msg) : base(msg) { }
  }
}
