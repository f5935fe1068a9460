/*
 * Exception type carrying a message and, optionally, the underlying exception that caused it.
 */
using System;

namespace TalvaVo.TML {
  public class TMLException : Exception {
    public TMLException(string message) : base(message) {
    }

    public TMLException(string message, Exception innerEx) : base(message, innerEx) {
    }
  }
}
