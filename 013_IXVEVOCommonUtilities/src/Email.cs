/*
 * Sends mail through a replaceable static IClient, using settings that SetConfig stores in static
 * fields shared by every caller. SendEmail builds the message and passes each recipient list
 * through GetAddressCollection, which drops addresses outside the configured allow-list. It then
 * appends the footer and a note naming the dropped addresses, validates its inputs and sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;

namespace IXVEVO.Common.Utilities
{
	public class Email
	{
		public interface IClient
		{
			void Send(string host, MailMessage email);
		}

		static string[] _validAddresses;
		static MailAddress _defaultToAddress;
		static string _defaultSmtpServer;
		static string _defaultFooter;
		static IClient _smtpClient;

		public static IClient SmtpClient
		{
			// The default sender is created on first read, and assigning a value replaces it for
			// all later sends.
			get { return _smtpClient ?? (_smtpClient = new Smtp.Client()); }
			set { _smtpClient = value; }
		}

		public static void SendEmail(string from, string to, string subject, string body, bool isBodyHtml)
		{
			SendEmail(from: from, to: to, subject: subject, body: body, isBodyHtml: isBodyHtml, cc: "", bcc: "");
		}
		public static void SendEmail(string from, string to, string subject, string body, bool isBodyHtml, string cc, string bcc)
		{
			SendEmail(from: from, to: to, subject: subject, body: body, isBodyHtml: isBodyHtml, cc: cc, bcc: bcc, smtpServer: "", footer: "");
		}
		public static void SendEmail(string from, string to, string subject, string body, bool isBodyHtml, string cc, string bcc, string smtpServer, string footer)
		{
			var email = new MailMessage();

			List<string> originalRecipients = new List<string>();
			// Separator used before the footer and the recipients note; HTML bodies get a break
			// tag instead of a line ending.
			string newLine = isBodyHtml ? "<BR />" : Environment.NewLine;

			email.From = new MailAddress(from);

			foreach (MailAddress toAddress in GetAddressCollection(to, ref originalRecipients))
			{
				email.To.Add(toAddress);
			}

			foreach (MailAddress ccAddress in GetAddressCollection(cc, ref originalRecipients))
			{
				email.CC.Add(ccAddress);
			}

			foreach (MailAddress bccAddress in GetAddressCollection(bcc, ref originalRecipients))
			{
				email.Bcc.Add(bccAddress);
			}

			email.Priority = MailPriority.Normal;

			email.Subject = subject;
			email.Body = body;

			email.IsBodyHtml = isBodyHtml;

			// An explicit footer takes precedence over the configured one, and either is preceded
			// by two separators.
			if (!string.IsNullOrEmpty(footer))
			{
				email.Body += newLine + newLine + footer;
			}
			else if (!string.IsNullOrEmpty(_defaultFooter))
			{
				email.Body += newLine + newLine + _defaultFooter;
			}

			if (isBodyHtml)
			{
				// This runs after the footer is appended, so line endings and literal backslash-n
				// sequences in both body and footer become break tags.
				email.Body = email.Body.Replace(Environment.NewLine, newLine).Replace("\\n", newLine);
			}

			if (originalRecipients.Any())
			{
				// Names, comma-joined, every address that the allow-list removed from To, CC or
				// BCC.
				email.Body += newLine + newLine + "This Email was originally sent to (" + string.Join(",", originalRecipients) + ")";
			}

			// The default recipient is added only when an allow-list is configured and filtering
			// left To empty.
			if (!email.To.Any() && _validAddresses != null && _validAddresses.Any() && _defaultToAddress != null)
			{
				email.To.Add(_defaultToAddress);
			}

			if (string.IsNullOrEmpty(smtpServer))
			{
				smtpServer = _defaultSmtpServer;
			}

			if (string.IsNullOrEmpty(from))
			{
				throw new ArgumentNullException("from");
			}

			if (email.To == null || !email.To.Any())
			{
				throw new ArgumentNullException("to");
			}

			if (string.IsNullOrEmpty(subject))
			{
				throw new ArgumentNullException("subject");
			}

			if (string.IsNullOrEmpty(body))
			{
				throw new ArgumentNullException("body");
			}

			if (string.IsNullOrEmpty(smtpServer))
			{
				throw new ArgumentNullException("smtpServer");
			}

			try
			{
				SmtpClient.Send(smtpServer, email);
			}
			finally
			{
				email.Dispose();
			}
		}

		static MailAddressCollection GetAddressCollection(string addresses, ref List<string> originalRecipients)
		{
			MailAddressCollection addressCollection = new MailAddressCollection();
			if (addresses == null)
			{
				return addressCollection;
			}

			// Any semicolon makes it the only separator, otherwise commas split. Entries are not
			// trimmed, so "a@x, b@x" yields " b@x" as the second entry.
			char splitchar = addresses.Contains(";") ? ';' : ',';
			string[] addressArray = addresses.Split(new char[] { splitchar });
			foreach (string address in addressArray)
			{
				if (!string.IsNullOrEmpty(address))
				{
					// With no allow-list every address is kept. Otherwise an address must match an
					// entry exactly and case-sensitively, or it is moved to originalRecipients.
					if ((_validAddresses == null) || (_validAddresses.Any() == false) || _validAddresses.Contains(address))
					{
						addressCollection.Add(new MailAddress(address));
					}
					else
					{
						originalRecipients.Add(address);
					}
				}
			}

			return addressCollection;
		}

		public static void SetConfig(string validAddresses, string defaultToAddress, string defaultSmtpServer, string defaultFooter)
		{
			// Empty arguments keep the previous allow-list and default recipient, but the server
			// and footer are always overwritten.
			if (!string.IsNullOrEmpty(validAddresses))
			{
				_validAddresses = validAddresses.Split(',').Where(x => !string.IsNullOrEmpty(x)).ToArray();
			}

			if (!string.IsNullOrEmpty(defaultToAddress))
			{
				_defaultToAddress = new MailAddress(defaultToAddress);
			}

			_defaultSmtpServer = defaultSmtpServer;
			_defaultFooter = defaultFooter;
		}

		class Smtp
		{
			internal class Client : IClient
			{
				public void Send(string host, MailMessage email)
				{
					using (var smtp = new SmtpClient { Host = host })
					{
						smtp.Send(email);
					}
				}
			}
		}
	}
}
