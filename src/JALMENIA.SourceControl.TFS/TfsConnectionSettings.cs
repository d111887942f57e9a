using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace JALMENIA.SourceControl.TFS
{
  /// <summary>
  /// Connection settings for TFS
  /// </summary>
  public class TfsConnectionSettings
  {
	#region Public fields

    /// <summary>
    /// Server name
    /// </summary>
		public string ServerName;

    /// <summary>
    /// HTTP Port
    /// </summary>
    public string Port;

    /// <summary>
    /// Connection protocol (http or https)
    /// </summary>
    public string Protocol;

    /// <summary>
    /// Path
    /// </summary>
    public string PathOnServer = "tfs";

    /// <summary>
    /// User name for connect
    /// </summary>
    public string UserName;

    /// <summary>
    /// True - use credentials, false - current user
    /// </summary>
    public bool UseLogin;

    /// <summary>
    /// User password
    /// </summary>
    public string Password;      

    /// <summary>
    /// Users domain
    /// </summary>
    public string Domain;

    /// <summary>
    /// Indicates that workspace is already created and do not require asking about mapping
    /// </summary>
    public bool HasExistingWorkspace;

    /// <summary>
    /// TFS workspace name
    /// </summary>
    public string WorkspaceName;

    /// <summary>
    /// Reference to provider, that will usse this connection settings
    /// </summary>
    public TfsProvider Provider;

	#endregion

    /// <summary>
    /// Full repository URI
    /// </summary>
    public string RepositoryURI
    {
      get
      {
        string uri = Protocol + "://" + this.ServerName;
        if (!string.IsNullOrEmpty(this.Port))
          uri += ':' + this.Port;
        if (!string.IsNullOrEmpty(this.PathOnServer))
        {
          if(!uri.EndsWith("/"))
            uri += "/";
          uri += this.PathOnServer;
        }
        return uri;
      }
    }

    /// <summary>
    /// TFS server full name
    /// </summary>
    public string ServerFullName
    {
      get
      {
        string uri = Protocol + "://" + this.ServerName;
        if (!string.IsNullOrEmpty(this.Port))
          uri += ':' + this.Port;
        return uri;
      }
    }

    /// <summary>
    /// Load connection settings from XmlNode
    /// </summary>
    /// <param name="initNode">XmlNode</param>
    /// <param name="error">Output error message</param>
    /// <returns>True if all is OK, false otherwise</returns> 
    public bool LoadFromXmlNode(XmlNode initNode, out string error)
    {
      XmlAttribute attr;

      attr = initNode.Attributes["ServerName"];
      if (attr == null)
      {
        error = "Error 1200. Unable to load source control connection parameters.";
        return false;
      }
      this.ServerName = attr.InnerText;

      attr = initNode.Attributes["Protocol"];
      if (attr == null)
      {
        error = "Error 1201. Unable to load source control connection parameters.";
        return false;
      }
      string protocol = attr.InnerText.ToLower();
      if (protocol == "http" || protocol == "https")
        this.Protocol = protocol;
      else
      {
        error = "Error 1202. Unable to load source control connection parameters.";
        return false;
      }

      attr = initNode.Attributes["Port"];
      if (attr == null)
      {
        error = "Error 1203. Unable to load source control connection parameters.";
        return false;
      }
      string port = attr.InnerText;
      //Test number
      try
      {
        int.Parse(port);
      }
      catch (ArgumentNullException)
      {
        error = "Error 1204. Unable to load source control connection parameters.";
        return false;
      }
      catch (OverflowException)
      {
        error = "Error 1204. Unable to load source control connection parameters.";
        return false;
      }
      catch (FormatException)
      {
        error = "Error 1204. Unable to load source control connection parameters.";
        return false;
      }
      this.Port = port;

      attr = initNode.Attributes["Path"];
      if (attr != null)
        this.PathOnServer = attr.Value;

      attr = initNode.Attributes["Login"];
      if (attr != null)
      {
        this.UserName = attr.InnerText;
        attr = initNode.Attributes["Password"];
        if (attr != null)
          this.Password = UnprotectPassword(attr.InnerText);
        attr = initNode.Attributes["Domain"];
        if (attr != null)
          this.Domain = attr.InnerText;
      }

      attr = initNode.Attributes["UseLogin"];
      if (attr != null)
      {
        bool useLogin = false;
        bool.TryParse(attr.InnerText, out useLogin);
        this.UseLogin = useLogin;
      }
      else
        this.UseLogin = false;

      attr = initNode.Attributes["HasExistingWorkspace"];
      if (attr != null)
      {
        bool hasExistingWorkspace = false;
        bool.TryParse(attr.InnerText, out hasExistingWorkspace);
        this.HasExistingWorkspace = hasExistingWorkspace;
      }
      else
      {
        this.HasExistingWorkspace = false;
      }

      attr = initNode.Attributes["WorkspaceName"];
      if (attr != null)
      {
        this.WorkspaceName = attr.Value;
      }

      error = string.Empty;
      return true;
    }

    /// <summary>
    /// Save to xml node
    /// </summary>
    /// <param name="writer">XmlWriter</param>
    /// <param name="name">Provider internal Name</param>
    public void SaveToXmlNode(XmlWriter writer, string name)
    {
      writer.WriteAttributeString("ServerName", this.ServerName);
      writer.WriteAttributeString("Protocol", this.Protocol);
      writer.WriteAttributeString("Port", this.Port);
      writer.WriteAttributeString("Path", this.PathOnServer);
      writer.WriteAttributeString("UseLogin", this.UseLogin.ToString());
      writer.WriteAttributeString("Login", this.UserName);
      writer.WriteAttributeString("Password", ProtectPassword(this.Password));
      writer.WriteAttributeString("Domain", this.Domain);
      writer.WriteAttributeString("HasExistingWorkspace", this.HasExistingWorkspace.ToString());
      writer.WriteAttributeString("WorkspaceName", this.WorkspaceName);
      writer.WriteAttributeString("name", name);
    }

    /// <summary>
    /// The password encrypted for the current user, in base64, as the settings keep it
    /// </summary>
    static string ProtectPassword(string password)
    {
      if (string.IsNullOrEmpty(password))
        return password;
      return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
    }

    /// <summary>
    /// The password from ProtectPassword's text; any other text, as settings saved with the plain
    /// password hold, is the password itself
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
