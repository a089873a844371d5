/*
 * Defines the exception types raised by the SDK. MIKException is the base type, with two
 * subclasses that each carry a fixed default message. KMSException derives directly from
 * Exception, not from MIKException.
 */
using System;

namespace IXVEVO.Server.MIK.SDKCore
{
  public class MIKException : Exception
  {
    public MIKException()
      : base() { }

    public MIKException(string message)
      : base(message) { }

    public MIKException(string message, Exception inner)
      : base(message, inner) { }
  }

  public class MIKInSufficientPrivilegesException : MIKException
  {
    /// <summary>
    /// Used only by the parameterless constructor; the other constructor takes its own message.
    /// </summary>
    private static string msg = "The current security roles are not sufficient to " +
                "perform the requested operation";

    public MIKInSufficientPrivilegesException() : base(msg) { }
    /// <summary>
    /// The inner exception must be a MIKException here, not an arbitrary Exception.
    /// </summary>
    public MIKInSufficientPrivilegesException(string message, MIKException inner) : base(message, inner) { }
  }

  public class MIKCertificateFetchException : MIKException
  {
    private static string msg = "Unable to retrieve certificate";

    public MIKCertificateFetchException()
      : base(msg) { }

    public MIKCertificateFetchException(string message, MIKException inner)
      : base(message, inner) { }
  }


  public class KMSException : Exception
  {
    public KMSException()
      : base() { }

    public KMSException(string message)
      : base(message) { }

    public KMSException(string message, Exception inner)
      : base(message, inner) { }
  }
}
