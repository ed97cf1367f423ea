/*
 * Pairs a connection error code with its text.
 */
namespace PelteTra
{
  public struct ConnectionStatus
  {
    public string errorText;
    public int errorCode;
  }
}
