/*
 * Declares an exception class with no members of its own; each constructor passes its arguments
 * straight to Exception.
 */
using System;

namespace Torritix.SeltaRen.DBKeyProtection
{
	public class EmptyKeyStoreException : Exception
	{
		public EmptyKeyStoreException() : base()
		{

		}

		public EmptyKeyStoreException(string message) : base(message)
		{

		}

		/// <summary>
		/// The inner exception becomes InnerException, so the underlying failure stays with this
		/// one.
		/// </summary>
		public EmptyKeyStoreException(string message, Exception inner) : base(message, inner)
		{

		}
	}
}
