using System;

namespace Selraren {
  public static class ExceptionUtils {
    /// <summary>
    /// Returns, not throws, the exception, so that the caller's throw statement stays visible.
    /// </summary>
    public static ArgumentOutOfRangeException CreateArgumentMustBeInRange(object min, object max, string paramName, object actualValue)
    {
      return new ArgumentOutOfRangeException(paramName, actualValue, string.Format("must be in range {0} to {1}", min, max));
    }
  }
}
