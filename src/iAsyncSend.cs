using System;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace com.bratanix
{
	/// <summary>
    /// Used for posting results of 'blind' actions without reciive wait.
    /// Post via threads when http server available.
	/// </summary>
	public class iAsyncSend
    {
        /// <summary>
        /// Writes the job to a new numbered file under the sendto folder; failures are shown to the
        /// user and the job is dropped.
        /// </summary>
        public iAsyncSend(AToDo xtodo, string xurl, NameValueCollection xnvc)
        {
            string dirOut = Master.IniPath + @"sendto";
            if (!Directory.Exists(dirOut))
            {
                try { Directory.CreateDirectory(dirOut); }
                catch (Exception EoMkdir)
                {
                    MessageBox.Show(EoMkdir.Message, "OrderPlusCe Error");
                    return;
                }
            }

            // Order of sorted names
            int li;
            int j = 0;
            String[] currDir;
            string currName;
            currDir = Directory.GetFiles(dirOut);
            if (currDir != null)
            {
                if ((li = currDir.Length) > 0)
                {
                    // Names are zero-padded to ten digits, so a plain string sort puts the highest
                    // number last. Example: 0000000009.xml sorts before 0000000010.xml.
                    Array.Sort(currDir);
                    // A name that is not a number (a stray file sorts after the numbers) is
                    // passed over for the last numbered one before it.
                    for (int k = li - 1; k >= 0 && j == 0; k--)
                    {
                        currName = Path.GetFileNameWithoutExtension(currDir[k]);
                        try
                        {
                            j = Convert.ToInt32(currName);
                        }
                        catch { j = 0; }
                    }
                }
            }

            // Serialize NVC into ArrayList of class iPostVar
            iAsyncSendData iasd = new iAsyncSendData(xtodo, xurl, xnvc);
            XmlSerializer serializer = new XmlSerializer(typeof(iAsyncSendData));

            // Serialize class and save
            string path1 = String.Format(@"{0}\{1:D10}.bin", dirOut, j+1);
            string path2 = String.Format(@"{0}\{1:D10}.xml", dirOut, j+1);
            try
            {
                using (Stream saveTo = new FileStream(path1, FileMode.Create))
                {
                    serializer.Serialize(saveTo, iasd);
                }
                try
                {
                    System.IO.File.Move(path1, path2);
                }
                catch (Exception EMove)
                {
                    MessageBox.Show("Could not move file. Error: " + EMove.Message, "OrderPlusCe Error");
                }
            }
            catch (Exception ESave)
            {
                MessageBox.Show("Could not write POST data. Error: " + ESave.Message, "OrderPlusCe Error");
            }
        }
    } // class iAsyncSend

}
