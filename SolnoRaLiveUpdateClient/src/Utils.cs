using System;

namespace SolnoRa.LiveUpdate.Client
{
    public class Utils
    {
        public Utils() { }

        public static string GetDomainName(string username)
        {
            string _result = string.Empty;
            
            int firstSlash = username.IndexOf("\\");
            if (firstSlash >= 0)
                _result = username.Substring(0, firstSlash);

            return _result;
        }

        public static string GetUsername(string username)
        {
            string _result = username;
            
            // For "a\b\c" the domain is "a" and the username "b\c".
            int firstSlash = username.IndexOf("\\");
            if (firstSlash >= 0)
                _result = username.Substring(firstSlash + 1);

            return _result;
        }
    }
}
