/*
 * Reads and writes the settings for one Git connection as attributes of an XML element.
 * LoadFromXmlNode checks the protocol, port, server name and login, and returns false with a
 * numbered error text at the first problem. It then uses ParseServerName to split the server name
 * into host, port and repository path, and builds LongServerName as a URL from those parts.
 * SaveToXmlNode writes the fields back under the same attribute names. The password is encrypted
 * for the current Windows user when saved and decrypted when loaded.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace JALMENIA.SourceControl.Git
{
	public class GitConnectionSettings
	{
		public bool HasRemoteRepository;

		public string LongServerName;

		public string ServerName;

		public string LocalRepositoryPath;

		public string CurrentBranch;

		public string Protocol;

		public string Port;

		public string RepoPath;

		public string Username;

		public string Password;

		/// <summary>
		/// Splits the text into host, port and path. For example, "host:8080/team/repo" sets
		/// RepoPath to "team/repo", then Port to "8080" and ServerName to "host". The slash is cut
		/// first, so a colon in the path is never read as a port. Port and RepoPath keep their
		/// earlier values when the text holds no colon or slash.
		/// </summary>
		public void ParseServerName(string serverName)
		{
			// A file path keeps its drive colon and slashes; only backslashes become forward
			// slashes.
			if (string.Compare(Protocol, "file", true) == 0)
			{
				ServerName = serverName.Replace("\\", "/");
				return;
			}

			// slash indicates the path to the repo
			int indexSlash = serverName.IndexOf('/');
			if (indexSlash >= 0)
			{
				// A trailing slash gives an empty path, and leading slashes are removed from the
				// path.
				RepoPath = indexSlash >= serverName.Length - 1 ? string.Empty : serverName.Substring(indexSlash + 1).TrimEnd().TrimStart(new char[] { '/' });
				serverName = serverName.Remove(indexSlash);
			}

			// port number should go after :
			int indexColon = serverName.IndexOf(':');
			if (indexColon >= 0)
			{
				this.Port = (indexColon < serverName.Length - 1) ? serverName.Substring(indexColon + 1).Trim() : string.Empty;
				ServerName = serverName.Remove(indexColon);
			}
			else
			{
				ServerName = serverName.TrimEnd(new char[] { '/' });
			}
		}

		/// <summary>
		/// On failure, the fields assigned before the failing check keep their new values.
		/// </summary>
		public bool LoadFromXmlNode(XmlNode initNode, out string sError)
		{
			XmlAttribute connNode = initNode.Attributes["Protocol"];
			if (connNode == null)
			{
				sError = "Error 1201. Unable to load source control connection parameters.";
				return false;
			}
			// The text is lower-cased, so the protocol check and the later Protocol comparisons
			// ignore case.
			string protocol = connNode.InnerText.ToLower();
			if (protocol != "http" && protocol != "https" && protocol != "git" && protocol != "git+ssh" && protocol != "ssh" && protocol != "file")
			{
				sError = "Error 1202. Unable to load source control connection parameters.";
				return false;
			}
			this.Protocol = protocol;

			string port;
			connNode = initNode.Attributes["Port"];
			if (connNode == null)
			{
				port = string.Empty;
			}
			else
			{
				port = connNode.InnerText.Trim();
				if (!string.IsNullOrEmpty(port))
				{
					try
					{
						// The parsed number is discarded; only a valid Int32 is required, and Port
						// stores the trimmed text.
						int.Parse(port);
					}
					catch (ArgumentNullException)
					{
						sError = "Error 1204. Unable to load source control connection parameters.";
						return false;
					}
					catch (OverflowException)
					{
						sError = "Error 1204. Unable to load source control connection parameters.";
						return false;
					}
					catch (FormatException)
					{
						sError = "Error 1204. Unable to load source control connection parameters.";
						return false;
					}

				}
			}
			this.Port = port;

			connNode = initNode.Attributes["Path"];
			this.RepoPath = connNode == null ? string.Empty : connNode.InnerText;

			connNode = initNode.Attributes["LocalRepo"];
			this.LocalRepositoryPath = connNode == null ? string.Empty : connNode.InnerText;

			connNode = initNode.Attributes["Branch"];
			this.CurrentBranch = connNode == null ? string.Empty : connNode.InnerText;

			connNode = initNode.Attributes["HasRemote"];
			// Any value, even an empty one, counts; only whether the attribute is present matters.
			this.HasRemoteRepository = connNode != null;

			connNode = initNode.Attributes["ServerName"];
			if (connNode == null)
			{
				sError = "Error 1200. Unable to load source control connection parameters.";
				return false;
			}
			this.ServerName = connNode.InnerText;
			// This runs after Port and Path are read, so a port or path inside the server name
			// replaces them.
			ParseServerName(this.ServerName);

			connNode = initNode.Attributes["Login"];
			if (connNode == null)
			{
				sError = "Error 1301. Unable to load source control connection parameters.";
				return false;
			}
			this.Username = connNode.InnerText.Trim();
			// With an empty login, the Password attribute is not needed and Password is left
			// unassigned.
			if (!string.IsNullOrEmpty(this.Username))
			{
				connNode = initNode.Attributes["Password"];
				if (connNode == null)
				{
					sError = "Error 1302. Unable to load source control connection parameters.";
					return false;
				}
				this.Password = UnprotectPassword(connNode.InnerText);
			}

			string fullPath;
			if (Protocol != "file")
			{
				fullPath = (Protocol == "ssh") ? Protocol + "://git@" + ServerName : Protocol + "://" + ServerName;
				if (!string.IsNullOrEmpty(this.Port))
				{
					fullPath += ':' + this.Port;
				}
				if (!string.IsNullOrEmpty(this.RepoPath))
				{
					fullPath += "/" + this.RepoPath.Trim('/') + "/";
				}
				LongServerName = fullPath;
			}
			else
			{
				LongServerName = Protocol + ":///" + ServerName;
			}

			sError = string.Empty;
			return true;
		}

		/// <summary>
		/// Only attributes are written, so the writer must be inside an open start element.
		/// </summary>
		public void SaveToXmlNode(XmlWriter writer, string name)
		{
			writer.WriteAttributeString("ServerName", this.ServerName);
			writer.WriteAttributeString("Protocol", this.Protocol);
			writer.WriteAttributeString("Port", this.Port);
			writer.WriteAttributeString("Path", this.RepoPath);
			writer.WriteAttributeString("LocalRepo", this.LocalRepositoryPath);
			writer.WriteAttributeString("Branch", this.CurrentBranch);
			if (HasRemoteRepository)
			{
				// Written only when true, because loading treats the attribute's presence as true.
				writer.WriteAttributeString("HasRemote", "1");
			}
			writer.WriteAttributeString("Login", this.Username);
			writer.WriteAttributeString("Password", ProtectPassword(this.Password));
			writer.WriteAttributeString("name", name);
		}

		/// <summary>
		/// The password encrypted for the current user, in base64, as the settings file keeps it.
		/// </summary>
		static string ProtectPassword(string password)
		{
			if (string.IsNullOrEmpty(password))
			{
				return password;
			}
			// Only the same Windows user can decrypt the result; a null or empty password is saved
			// unchanged.
			return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
		}

		/// <summary>
		/// The password from ProtectPassword's text; any other text, as a file saved with the plain
		/// password holds, is the password itself.
		/// </summary>
		static string UnprotectPassword(string text)
		{
			try
			{
				return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
			}
			catch (FormatException)
			{
				return text;
			}
			catch (CryptographicException)
			{
				return text;
			}
		}
	}
}
