/*
 * Declares the library's exception types, each deriving from DifferentPublishException and
 * building its message by formatting a text from ErrorMessages with the constructor's arguments.
 * Each type has a protected constructor for runtime deserialization, and most also take an inner
 * exception to wrap the underlying cause. Three of them, for accepted-client notification, the
 * timer check and sending a command, also set publishVariant to DebugReleaseError, while the rest
 * leave it as the base sets it.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.OpenVpnManagement
{
	// Error on reading from OpenVPN management interface after notification {0}.
	[Serializable]
	public class AcceptClientNotificationException : DifferentPublishException
	{
		/// <summary>
		/// firstNotificationLine fills the single placeholder; publishVariant is assigned after the
		/// base constructor has built the message.
		/// </summary>
		public AcceptClientNotificationException(string firstNotificationLine, Exception inner) :
			base(String.Format(ErrorMessages.AcceptClientNotificationException, firstNotificationLine), inner)
		{
			publishVariant = PublishVariants.DebugReleaseError;
		}

		/// <summary>
		/// Deserialization constructor needed by [Serializable]; like every protected constructor
		/// below, it only forwards to the base.
		/// </summary>
		protected AcceptClientNotificationException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}

	// Invalid IP address: {0}.
	[Serializable]
	public class BadIpException : DifferentPublishException
	{
		/// <summary>
		/// ipStr goes into the message as given, so the text that failed to parse is shown
		/// unchanged.
		/// </summary>
		public BadIpException(string ipStr) :
			base(String.Format(ErrorMessages.BadIpException, ipStr))
		{
		}

		public BadIpException(string ipStr, Exception inner) :
			base(String.Format(ErrorMessages.BadIpException, ipStr), inner)
		{
		}

		protected BadIpException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}

	// Error on check VPN server connection timer elapsed event execution.
	[Serializable]
	public class CheckVpnServerConnectionTimerElapsedException : DifferentPublishException
	{
		/// <summary>
		/// Formats the message with no arguments, so it carries no detail of its own and depends on
		/// the inner exception for the cause.
		/// </summary>
		public CheckVpnServerConnectionTimerElapsedException(Exception inner) :
			base(String.Format(ErrorMessages.CheckVpnServerConnectionTimerElapsedException), inner)
		{
			publishVariant = PublishVariants.DebugReleaseError;
		}

		protected CheckVpnServerConnectionTimerElapsedException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}

	// Error on process client connection or disconnection event ({0} {1}|{2}) from OpenVPN management interface.
	[Serializable]
	public class ClientConnectionEventProcessingException : DifferentPublishException
	{
		/// <summary>
		/// Arguments fill {0}, {1} and {2} in the order event type, client, service instance ID, so
		/// reordering the parameters changes what the message says.
		/// </summary>
		public ClientConnectionEventProcessingException(string eventType, string client, int serviceInstanceId, Exception inner) :
			base(String.Format(ErrorMessages.ClientConnectionEventProcessingException, eventType, client, serviceInstanceId), inner)
		{
		}

		protected ClientConnectionEventProcessingException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}

    // Error on load configuration section "{0}" is do not have parameter "{1}".
	[Serializable]
	public class ConfigurationParamMissingException : DifferentPublishException
	{
		/// <summary>
		/// The section name goes into {0} and the parameter into {1};
		/// GetOpenVPNConnectionConfiguration throws this for a blank HostIP, but its general catch
		/// then wraps it as the inner exception of ConfigurationSectionLoadException.
		/// </summary>
		public ConfigurationParamMissingException(string configurationSectionName, string missingParamName) : 
			base(String.Format(ErrorMessages.ConfigurationParamMissingException, configurationSectionName, missingParamName))
		{
		}

		public ConfigurationParamMissingException(string configurationSectionName, string missingParamName, Exception inner) :
			base(String.Format(ErrorMessages.ConfigurationParamMissingException, configurationSectionName, missingParamName), inner)
		{
		}

		protected ConfigurationParamMissingException(SerializationInfo info, StreamingContext context) : 
			base(info, context)
		{
		}
	}

    // Error on load configuration section "OpenVPNConnectionConfiguration".
	[Serializable]
	public class ConfigurationSectionLoadException : DifferentPublishException
	{
		/// <summary>
		/// Thrown directly by GetOpenVPNConnectionConfiguration when the section is absent, and its
		/// dedicated catch rethrows it unchanged instead of wrapping it again.
		/// </summary>
		public ConfigurationSectionLoadException(string configurationSectionName) : 
			base(String.Format(ErrorMessages.ConfigurationSectionLoadException, configurationSectionName))
		{
		}

		public ConfigurationSectionLoadException(string configurationSectionName, Exception inner) :
			base(String.Format(ErrorMessages.ConfigurationSectionLoadException, configurationSectionName), inner)
		{
		}

		protected ConfigurationSectionLoadException(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{
		}
	}

    // Error on get active clients from file "visudon_client.csv".
	[Serializable]
	public class GetActiveClientsFromFileException : DifferentPublishException
	{
		/// <summary>
		/// The message is used as stored, with no formatting, because this exception takes no
		/// arguments.
		/// </summary>
		public GetActiveClientsFromFileException() :
			base(ErrorMessages.GetActiveClientsFromFileException)
		{
		}
		public GetActiveClientsFromFileException(Exception inner) :
			base(ErrorMessages.GetActiveClientsFromFileException, inner)
		{
		}
		protected GetActiveClientsFromFileException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}

    // Timeout expired on wai response from OpenVPN management interface after "active client" command.
	[Serializable]
	public class GetActiveClientsTimeoutException : DifferentPublishException
	{
		/// <summary>
		/// Parameterless form for a timeout detected without an underlying exception; the overload
		/// below wraps one.
		/// </summary>
		public GetActiveClientsTimeoutException() :
			base(ErrorMessages.GetActiveClientsTimeoutException)
		{
		}

		public GetActiveClientsTimeoutException(Exception inner) :
			base(ErrorMessages.GetActiveClientsTimeoutException, inner)
		{
		}

		protected GetActiveClientsTimeoutException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}

	// Error on read LDAP port from registry.
	[Serializable]
	public class GetPortException : DifferentPublishException
	{
		/// <summary>
		/// Like the other argument-free types, the message gets no values inserted and the inner
		/// exception holds the actual failure.
		/// </summary>
		public GetPortException(Exception inner) :
			base(String.Format(ErrorMessages.GetPortException), inner)
		{
		}

		protected GetPortException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}

	// Error on determine associated instance of VPN server by clients count.
	[Serializable]
	public class IsDefaultServerOverflowException : DifferentPublishException
	{
        public IsDefaultServerOverflowException(Exception inner) :
			base(String.Format(ErrorMessages.IsDefaultServerOverflowException), inner)
		{
		}

        protected IsDefaultServerOverflowException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}

    // Error on kill connection of client "{0}".
	[Serializable]
	public class KillClientException : DifferentPublishException
	{
		/// <summary>
		/// clientName fills {0}; the inner exception holds the reason the kill failed.
		/// </summary>
		public KillClientException(string clientName, Exception inner) :
			base(String.Format(ErrorMessages.KillClientException, clientName), inner)
		{
		}

		protected KillClientException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}

	// Invalid OpenVPN service configuration. Please check configuration in OpenVPNConfigurationSection in VisIOPManager.exe.config.
	[Serializable]
	public class OpenVPNConfigurationException : DifferentPublishException
	{
		/// <summary>
		/// Both public constructors give the same fixed message; they differ only in whether an
		/// inner exception is kept.
		/// </summary>
		public OpenVPNConfigurationException() :
			base(ErrorMessages.OpenVPNConfigurationException)
		{
		}
		public OpenVPNConfigurationException(Exception inner) :
			base(ErrorMessages.OpenVPNConfigurationException, inner)
		{
		}

		protected OpenVPNConfigurationException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}

    // Error on get clients list from OpenVPN management interface on port {0}.
	[Serializable]
	public class OpenVPNGetActiveClientsException : DifferentPublishException
	{
		/// <summary>
		/// The integer port is formatted into {0}, so the message names which management endpoint
		/// failed.
		/// </summary>
		public OpenVPNGetActiveClientsException(int port, Exception inner) :
			base(String.Format(ErrorMessages.OpenVPNGetActiveClientsException, port), inner)
		{
		}

		protected OpenVPNGetActiveClientsException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}

    // Error on reading from OpenVPN management interface after notification {0}.
    [Serializable]
    public class ReadNotificationException : DifferentPublishException
    {
        /// <summary>
        /// notificationType fills {0}; the message shares its text pattern with
        /// AcceptClientNotificationException but comes from its own ErrorMessages entry.
        /// </summary>
        public ReadNotificationException(string notificationType, Exception inner) :
            base(string.Format(ErrorMessages.ReadNotificationException, notificationType), inner)
        {
        }

        protected ReadNotificationException(SerializationInfo info, StreamingContext context) : base(
            info, context)
        {
        }
    }

    // Error on send command "{0}" to service instance on port {1}.
	[Serializable]
	public class SendCommandToOpenVpnServerException : DifferentPublishException
	{
		/// <summary>
		/// serviceInstance is a string filling {1}, so the caller decides how the instance is
		/// described; publishVariant is set to DebugReleaseError here too.
		/// </summary>
		public SendCommandToOpenVpnServerException(string command, string serviceInstance, Exception inner) :
			base(String.Format(ErrorMessages.SendCommandToOpenVpnServerException, command, serviceInstance), inner)
		{
            publishVariant = PublishVariants.DebugReleaseError;
        }

		protected SendCommandToOpenVpnServerException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}

	// Error parsing line {1} from service response on port {0}.
	[Serializable]
	public class ServiceResponseLineParseException : DifferentPublishException
	{
		/// <summary>
		/// port is passed first and fills {0}, line fills {1}, matching the placeholder order in
		/// the message rather than the order they are read in it.
		/// </summary>
		public ServiceResponseLineParseException(int port, string line, Exception inner) :
			base(String.Format(ErrorMessages.ServiceResponseLineParseException, port, line), inner)
		{
		}

		protected ServiceResponseLineParseException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}

	// OpenVPN status file "{0}" is empty.
	[Serializable]
	public class StatusFileIsEmptyException : DifferentPublishException
	{
		/// <summary>
		/// filename fills {0}; the inner-exception overload below keeps the cause when the
		/// emptiness was found through a failing read.
		/// </summary>
		public StatusFileIsEmptyException(string filename) :
			base(String.Format(ErrorMessages.StatusFileIsEmptyException, filename))
		{
		}

		public StatusFileIsEmptyException(string filename, Exception inner) :
			base(String.Format(ErrorMessages.StatusFileIsEmptyException, filename), inner)
		{
		}

		protected StatusFileIsEmptyException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}

	// OpenVPN status file "{0}" not found.
    [Serializable]
    public class StatusFileNotFoundException : DifferentPublishException
    {
        /// <summary>
        /// Same shape as StatusFileIsEmptyException, with filename as the only value put into the
        /// message.
        /// </summary>
        public StatusFileNotFoundException(string filename) :
            base(String.Format(ErrorMessages.StatusFileNotFoundException, filename))
        {
        }

        public StatusFileNotFoundException(string filename, Exception inner) :
            base(String.Format(ErrorMessages.StatusFileNotFoundException, filename), inner)
        {
        }

        protected StatusFileNotFoundException(SerializationInfo info, StreamingContext context) : base(
            info, context)
        {
        }
    }

    // Error on notification "{0}" not found {1} returned lines from OpenVPN management interface.
	[Serializable]
	public class TerminatedNotificationLineMissingException : DifferentPublishException
	{
		/// <summary>
		/// notificationType fills {0} and readNotificationLinesTotal fills {1}, the number of lines
		/// read without finding the terminating one.
		/// </summary>
		public TerminatedNotificationLineMissingException(string notificationType, int readNotificationLinesTotal) :
			base(String.Format(ErrorMessages.TerminatedNotificationLineMissingException, notificationType, readNotificationLinesTotal))
		{
		}

		protected TerminatedNotificationLineMissingException(SerializationInfo info, StreamingContext context) : base(
			info, context)
		{
		}
	}
}
