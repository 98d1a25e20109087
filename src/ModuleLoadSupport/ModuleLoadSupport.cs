/*
 * Exception types that report a module failing to load, plus a process-wide stack of cleanup
 * handlers. ModuleLoadExceptionHandlerException carries a second, nested exception next to the
 * primary inner one. It keeps that nested exception through serialization and prints both in
 * ToString. ModuleUninitializer is a singleton that subscribes to the domain unload and process
 * exit events. When either event fires, it calls every handler registered with AddHandler, holding
 * one shared lock for both registration and invocation.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;

namespace ModuleLoadSupport
{
	/// <summary>
	/// This type is named Exception, which hides System.Exception inside this namespace, so the
	/// file writes the base type with its full name.
	/// </summary>
	[System.Serializable]
	internal class Exception : System.Exception
	{
		protected Exception(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public Exception(string message, System.Exception innerException)
			: base(message, innerException)
		{
		}

		public Exception(string message)
			: base(message)
		{
		}
	}

	[System.Serializable]
	internal class ModuleLoadException : System.Exception
	{
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		protected ModuleLoadException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public ModuleLoadException(string message, System.Exception innerException)
			: base(message, innerException)
		{
		}

		public ModuleLoadException(string message)
			: base(message)
		{
		}
	}

	[System.Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		/// <summary>
		/// The four slots are filled with the type name, the message, the inner exception text and
		/// the nested exception text.
		/// </summary>
		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
		private System.Exception nestedException;

		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Reads back the value under the same key that GetObjectData writes. Renaming one key
			// without the other would break deserialization.
			NestedException = (System.Exception)info.GetValue("NestedException", typeof(System.Exception));
		}

		public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException)
			: base(message, innerException)
		{
			NestedException = nestedException;
		}

		public System.Exception NestedException
		{
			get { return nestedException; }
			set { nestedException = value; }
		}

		public override string ToString()
		{
			// A missing inner or nested exception becomes an empty section rather than a null
			// reference error.
			string inner = InnerException != null ? InnerException.ToString() : string.Empty;
			string nested = NestedException != null ? NestedException.ToString() : string.Empty;
			return string.Format(formatString, GetType(), Message ?? string.Empty, inner, nested);
		}

		[System.Security.SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("NestedException", NestedException, typeof(System.Exception));
		}
	}

	[System.Serializable]
	internal class OpenMPWithMultipleAppdomainsException : System.Exception
	{
		protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public OpenMPWithMultipleAppdomainsException()
		{
		}
	}

	internal class ModuleUninitializer : System.Collections.Stack
	{
		/// <summary>
		/// One lock shared by AddHandler and SingletonDomainUnload, so no handler is pushed while
		/// the stack is being enumerated.
		/// </summary>
		private static object @lock;

		internal static ModuleUninitializer _ModuleUninitializer;

		[System.Security.SecuritySafeCritical]
		internal void AddHandler(System.EventHandler handler)
		{
			bool lockTaken = false;
			// Marks the following try as a constrained region, so its finally block is prepared
			// ahead of time and the lock is released even under resource failures.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				// The overload with a ref flag lets the finally block exit only when the lock was
				// actually acquired.
				Monitor.Enter(@lock, ref lockTaken);
				// Prepares the handler's code now, so it can run inside the constrained region at
				// unload time without first having to be compiled.
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(@lock);
			}
		}

		[System.Security.SecurityCritical]
		static ModuleUninitializer()
		{
			// The lock is created before the instance, so it exists before any AddHandler call can
			// reach it.
			@lock = new object();
			_ModuleUninitializer = new ModuleUninitializer();
		}

		[System.Security.SecuritySafeCritical]
		private ModuleUninitializer()
		{
			// One delegate is attached to both events, so the same sweep runs on domain unload and
			// on process exit.
			System.EventHandler handler = new System.EventHandler(SingletonDomainUnload);
			System.AppDomain.CurrentDomain.DomainUnload += handler;
			System.AppDomain.CurrentDomain.ProcessExit += handler;
		}

		[System.Runtime.ConstrainedExecution.PrePrepareMethod]
		[System.Security.SecurityCritical]
		private void SingletonDomainUnload(object source, System.EventArgs arguments)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(@lock, ref lockTaken);
				// A Stack enumerates newest first, so handlers run in reverse order of
				// registration.
				foreach (System.EventHandler handler in this)
				{
					handler(source, arguments);
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(@lock);
			}
		}
	}
}
