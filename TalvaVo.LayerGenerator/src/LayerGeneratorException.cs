/*
 * Exception that carries a message and can wrap the exception that caused it.
 */
using System;

namespace TalvaVo.LayerGenerator
{
  public class LayerGeneratorException : Exception
  {
    public LayerGeneratorException(string message)
      : base(message)
    { 
    }

    /// <summary>
    /// Passes e to the base class, so it is available as InnerException.
    /// </summary>
    public LayerGeneratorException(string message, Exception e)
      : base(message, e)
    { 
    }
  }
}
