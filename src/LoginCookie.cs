using System;

namespace eQSLMaster {
    //this object holds information about a cookie retrieved from an HTTP response
    //for the scope of this app, only Name and Value are used
    public class LoginCookie {
        public string Name;
        public string Value;
        public System.DateTime TimeStamp;
        public System.DateTime Expires;
        public LoginCookie() { }
        public LoginCookie(string name, string value, DateTime timeStamp, DateTime expires) {
            Name = name;
            Value = value;
            TimeStamp = timeStamp;
            Expires = expires;
            // Double quotes in the value are backslash-escaped. A null value throws here.
            if (Value.Contains("\"")) {
                Value = Value.Replace("\"", "\\\"");
            }
        }
    }
}
