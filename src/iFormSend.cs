using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Net;
using System.Text;

namespace com.bratanix
{
    /// <summary>
    /// Posts form fields to the order server as an HTML form and reads the reply.
    /// On failure the Execute calls return null and message tells why.
    /// </summary>
    public class iFormSend
    {
        public string message;
        private string url;
        private NameValueCollection fields;

        public iFormSend(string xurl, NameValueCollection xfields)
        {
            url = xurl;
            fields = xfields;
            message = null;
        }

        /// <summary>
        /// The reply as text, e.g. "ORDERID=3456\r\nORDLINE=1/2/1".
        /// </summary>
        public string ExecuteStr()
        {
            byte[] reply = post();
            if (reply == null)
            {
                return null;
            }
            return Encoding.UTF8.GetString(reply, 0, reply.Length);
        }

        /// <summary>
        /// The reply read as a DataSet; an inline schema gives the column types. A reply that is
        /// not a DataSet is the server's own message.
        /// </summary>
        public DataSet Execute()
        {
            byte[] reply = post();
            if (reply == null)
            {
                return null;
            }
            DataSet ds = new DataSet();
            try
            {
                ds.ReadXml(new MemoryStream(reply), XmlReadMode.Auto);
            }
            catch (Exception ex)
            {
                message = Encoding.UTF8.GetString(reply, 0, reply.Length).Trim();
                if (message == String.Empty)
                {
                    message = ex.Message;
                }
                return null;
            }
            return ds;
        }

        // Form body: key=value pairs joined with '&', each part percent-encoded as UTF-8. A field
        // added with a null value goes out empty.
        private byte[] post()
        {
            message = null;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < fields.Count; i++)
            {
                string val = fields[i];
                if (i > 0)
                {
                    sb.Append('&');
                }
                sb.Append(Uri.EscapeDataString(fields.GetKey(i)));
                sb.Append('=');
                sb.Append(Uri.EscapeDataString(val == null ? "" : val));
            }
            byte[] data = Encoding.UTF8.GetBytes(sb.ToString());
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                req.ContentLength = data.Length;
                using (Stream rs = req.GetRequestStream())
                {
                    rs.Write(data, 0, data.Length);
                }
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                using (Stream ss = resp.GetResponseStream())
                {
                    MemoryStream ms = new MemoryStream();
                    byte[] buf = new byte[4096];
                    int n;
                    while ((n = ss.Read(buf, 0, buf.Length)) > 0)
                    {
                        ms.Write(buf, 0, n);
                    }
                    return ms.ToArray();
                }
            }
            catch (WebException ex)
            {
                HttpWebResponse er = ex.Response as HttpWebResponse;
                if (er != null)
                {
                    message = String.Format("Σφάλμα HTTP {0} {1}\r\n{2}",
                        (int)er.StatusCode, er.StatusDescription, url);
                    er.Close();
                }
                else
                {
                    message = "Δεν υπάρχει σύνδεση με τον server!\r\n" + ex.Message;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return null;
        }
    } // class iFormSend
}
