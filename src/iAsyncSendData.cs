/*
 * Holds one queued post as an XmlSerializer-friendly object: iAsyncSend fills it from a
 * NameValueCollection and serializes it, and iAsyncProc rebuilds one field by field from the saved
 * XML.
 */
using System;
using System.Collections.Specialized;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace com.bratanix
{
    public class iPostVar
    {
        public string pkey;
        public string pval;

        public iPostVar() {}

        public iPostVar(string k1, string v1)
        {
            pkey = k1;
            pval = v1;
        }
    }

    
    
    public class iAsyncSendData
    {
        private ArrayList pvarList;

        public int localid;
        public DateTime? creDayTime;
        public int todo;
        public string url;
        /// <summary>
        /// XmlSerializer works through this array rather than the ArrayList; each get builds a new
        /// array, so additions go through pvarListAdd.
        /// </summary>
        public iPostVar[] pvar
        {
            get
            {
                return (iPostVar[])pvarList.ToArray(typeof(iPostVar));
            }
            set
            {
                pvarList = new ArrayList(value);
            }
        }

        public void pvarListAdd(iPostVar pv1)
        {
            pvarList.Add(pv1);
        }

        /// <summary>
        /// XmlSerializer and iAsyncProc's reader both need this constructor; it starts with no
        /// pairs.
        /// </summary>
        public iAsyncSendData()
        {
            localid = -1;
            creDayTime = null;
            todo = 0;
            url = "";
            pvarList = new ArrayList();
        }

        public iAsyncSendData(AToDo xtodo, string xurl, NameValueCollection xnvc)
        {
            localid = Master.localid;
            creDayTime = DateTime.Now;
            todo = (int)xtodo;
            url = xurl;
            pvarList = new ArrayList();

            String[] allKeys = xnvc.AllKeys;
            int numKeys = allKeys.Length;
            // Empty or inconsistent collections give no pairs; otherwise xnvc[i] yields each key's
            // values joined by commas.
            if (numKeys != xnvc.Count || numKeys == 0)
            {
                return;
            }
            for (int i = 0; i < numKeys; i++)
            {
                pvarList.Add(new iPostVar(allKeys[i], xnvc[i]));
            }
            return;
        }
    } // class iAsyncSendData
}
