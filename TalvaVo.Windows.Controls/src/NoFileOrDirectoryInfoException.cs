/*
 * Exception type that carries either its fixed default message or a message supplied by the
 * caller.
 */
using System;

namespace TalvaVo.Windows.Controls
{
	public class NoFileOrDirectoryInfoException : System.Exception
	{
		private const string EXCEPTION_MESSAGE = "Brak pliku lub katalogu w zadanej ścieżce!";

		public NoFileOrDirectoryInfoException() : base(EXCEPTION_MESSAGE)
		{}

		public NoFileOrDirectoryInfoException(string message) : base(message)
		{}
	}
}
