/*
 * Argument helpers: a null check that throws ArgumentNullException under the given name, and int
 * and decimal parses that return false, with result 0, on bad input.
 */
using System;

namespace Mint.Common
{
  public static class Validation
  {
    public static void ArgumentCheckForNull(object argument, string argumentName)
    {
      if (argument == null)
      {
        throw new ArgumentNullException(argumentName);
      }
    }

    public static bool IsValidInteger(string value, out int result)
    {
      return Int32.TryParse(value, out result);
    }

    public static bool IsValidDecimal(string value, out decimal result)
    {
      return Decimal.TryParse(value, out result);
    }
  }
}
