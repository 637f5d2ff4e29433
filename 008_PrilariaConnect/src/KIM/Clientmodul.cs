/*
 * Holds the mail server connection defaults, a MailKit SMTP client that asks for delivery status
 * notifications on sent mail, and a plain holder for connector host, certificate and client data.
 * The client requests the configured notifications for every recipient unless Zustellbestätigung
 * is turned off.
 */
using MailKit;
using MailKit.Net.Smtp;
using MimeKit;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Prilaria.Connect.KIM
{
	public class Clientmodul
	{
		public string MailServer { get; set; } = "mail.ibm.kim.telematik-test";

		public int SmtpPort { get; set; } = 465;

		public int Pop3Port { get; set; } = 995;

		public string Host { get; set; } = "localhost";
	}

	public class DsnSmtpClient : SmtpClient
	{
		public DeliveryStatusNotification? Status { get; set; } = DeliveryStatusNotification.Delay | DeliveryStatusNotification.Failure | DeliveryStatusNotification.Success;
		public bool Zustellbestätigung { get; set; } = true;
		public DsnSmtpClient(ProtocolLogger logger) : base(logger)
		{
		}

		public DsnSmtpClient()
		{
		}

		/// <summary>
		/// Returning null requests no notification. Otherwise the same Status flags go to every
		/// recipient, because the mailbox argument is not looked at.
		/// </summary>
		protected override DeliveryStatusNotification? GetDeliveryStatusNotifications(MimeMessage message, MailboxAddress mailbox)
		{
			if (!Zustellbestätigung)
			{
				return null;
			}
			return Status;
		}
		/// <summary>
		/// The Message-ID is used as the envelope id, so a returned notification can be tied to the
		/// message that was sent.
		/// </summary>
		protected override string GetEnvelopeId(MimeMessage message)
		{
			return message.MessageId;
		}
	}

	public class Konnektordaten
	{
		public string Hostname { get; set; }
		public string CertPath { get; set; }
		public string CertPass { get; set; }
		public string Clientid { get; set; }

		public string Mandant { get; set; }
	}
}
