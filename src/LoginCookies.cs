/*
 * Keeps LoginCookie objects in insertion order in a private ArrayList and exposes them through
 * ICollection, with the indexer, count, copy and enumeration all passed to that list.
 */
using System;
using System.Collections;

namespace eQSLMaster {
    //this simple collection object holds cookies retrieved from HTTP responses
    public class LoginCookies : ICollection {
        public string CollectionName;
        /// <summary>
        /// The cast cannot fail, because Add is the only way into the list and takes only
        /// LoginCookie.
        /// </summary>
        public LoginCookie this[int index] => (LoginCookie)cookieArray[index];

        public void CopyTo(Array a, int index) {
            cookieArray.CopyTo(a, index);
        }
        public int Count => cookieArray.Count;
        public object SyncRoot => this;
        public bool IsSynchronized => false;
        public IEnumerator GetEnumerator() {
            return cookieArray.GetEnumerator();
        }
        public void Add(LoginCookie cookie) {
            cookieArray.Add(cookie);
        }
        private ArrayList cookieArray = new ArrayList();
    }
}
