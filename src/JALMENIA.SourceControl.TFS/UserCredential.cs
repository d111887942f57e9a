/*
 * Supplies a user name, a password and an optional domain as ICredentials to the reflected TFS
 * connection constructors.
 */
using System;
using System.Net;
using JALMENIA.SourceControl.TFS;

namespace JALMENIA.SourceControl.TFS
{
    internal class UserCredential : ICredentials
    {
        public string UserName;
        public string Password;
        public string Domain;

        public UserCredential(string name, string pass)
        {
            UserName = name;
            Password = pass;
        }
        public UserCredential(string name, string pass, string domain)
        {
            UserName = name;
            Password = pass;
            Domain = domain;

        }
        public NetworkCredential GetCredential(Uri uri, string authType)
        {
            // The uri and authType are ignored, so every request gets the same credential; a null
            // or empty domain selects the NetworkCredential constructor without a domain.
            if (string.IsNullOrEmpty(Domain))
                return new NetworkCredential(UserName, Password);
            return new NetworkCredential(UserName, Password, Domain);
        }
    }
}
