/*
 * Runs the background sender that works through the queue of XML files that iAsyncSend writes into
 * the sendto folder. The thread loop calls process_dir until another thread sets stop, then sets
 * stopped; it sleeps two seconds whenever nothing was sent or something failed. process_dir
 * handles the files in name order, and process_file rebuilds an iAsyncSendData from each one,
 * posts its pairs with iFormSend and deletes the file only after a reply. Progress passes through
 * the shared Master.pro_i and Master.pro_n and is drawn by show_progress, invoked on the UI thread
 * of Master.currentForm.
 */
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace com.bratanix
{
	public class iAsyncProc
    {
        /// <summary>
        /// Another thread sets stop to end the loop; stopped then reports that the loop has
        /// finished.
        /// </summary>
        public static bool stop;
        public static bool stopped;

        // progrees indicator as panels
        private static Panel pp1;
        /// <summary>
        /// Created once and reused; both bars are cleared again when pp1 is disposed with its
        /// parent form.
        /// </summary>
        private static Panel pp2;

        // main async loop
        public static void iAsyncThrdProc()
        {
            stop    = false;
            stopped = false;
            string dirFrom = Master.IniPath + @"sendto";
            while (!stop)
            {
                // A true result means every file was sent, so the folder is checked again at once
                // for files queued in the meantime.
                if (!process_dir(dirFrom))
                {
                    Thread.Sleep(2000);
                }
            }
            stopped = true;
        }

        // EventHandler for ShowProgress calls
        private static void ShowProgressCaller(object sender, EventArgs e)
        {
            show_progress();
        }

        // NOTE: Not thread-safe
        public static void show_progress()
        {
            // Splits the form height into a done part (green, pp1) and a remaining part (red,
            // pp2), both 6 pixels wide at the left edge. For example, height 240 with pro_n 4 and
            // pro_i 1 gives h2 = 60 and h1 = 180; pro_n 0 leaves both heights at 0, so both bars
            // hide.
            int h1 = 0;
            int h2 = 0;

            if (pp1 == null)
            {
                pp1 = new Panel();
                pp1.BackColor = Color.Green;
                pp1.Disposed += new EventHandler(pp1_Disposed);
                pp2 = new Panel();
                pp2.BackColor = Color.Red;
            }
            if (Master.pro_n > 0)
            {
                h1 = Master.currentForm.Height;
                if (Master.pro_i > 0)
                {
                    // Multiplying before dividing keeps the proportion under integer division.
                    h2 = h1 * Master.pro_i / Master.pro_n;
                    h1 = h1 - h2;
                }
            }
            // Errors while placing or drawing a bar are swallowed.
            try
            {
                if (h2 > 0)
                {
                    pp1.Parent = Master.currentForm;
                    pp1.Location = new Point(0, 0);
                    pp1.Size = new Size(6, h2);
                    pp1.Show();
                    pp1.BringToFront();
                    pp1.Refresh();
                }
                else
                {
                    pp1.Hide();
                }
            }
            catch (Exception)
            {
            }
            try
            {
                if (h1 > 0)
                {
                    pp2.Parent = Master.currentForm;
                    pp2.Location = new Point(0, h2);
                    pp2.Size = new Size(6, h1);
                    pp2.Show();
                    pp2.BringToFront();
                    pp2.Refresh();
                }
                else
                {
                    pp2.Hide();
                }
            }
            catch (Exception)
            {
            }
        }
        private static void pp1_Disposed(object sender, EventArgs e)
        {
            // Both references are dropped, so the next call builds new bars for the next form.
            pp1 = null;
            pp2 = null;
        }

        // returns true if all files of src-dir were handled
        // SINGLE THREADED
        private static bool process_dir(string xmldir)
        {
            bool allok = true;
            // show_progress is not thread-safe, so here it is only run through Invoke on the
            // form's UI thread.
            EventHandler ph = new EventHandler(ShowProgressCaller);

            if (!Directory.Exists(xmldir))
            {
                // A missing or empty folder counts as nothing sent, so the caller sleeps.
                return false;
            }

            int i, li;
            String[] xmlFiles = Directory.GetFiles(xmldir, "*.xml");
            if (xmlFiles == null || (li = xmlFiles.Length) == 0) {
                return false;
            }
            if (Master.currentForm != null)
            {
                try
                {
                    Master.pro_i = 0;
                    Master.pro_n = li;
                    Master.currentForm.Invoke(ph);
                }
                catch
                {
                }
            }

            // iAsyncSend names files with ten-digit zero-padded numbers, so a string sort gives
            // creation order.
            Array.Sort(xmlFiles);
            for (i=0; i < li; i++)
            {
                // A failed file keeps its place while the rest are still tried, and it is retried
                // on the next pass.
                if (!process_file(xmlFiles[i]))
                {
                    allok = false;
                }
                try
                {
                    Master.pro_i = i+1;
                    // Each step republishes progress; exceptions, for example with no current
                    // form, are swallowed.
                    Master.currentForm.Invoke(ph);
                }
                catch
                {
                }
            }
            try
            {
                // Setting pro_n to 0 hides both bars.
                Master.pro_n = 0;
                Master.currentForm.Invoke(ph);
            }
            catch
            {
            }

            return allok;
        }

        // returns true if file handled (no need to deal with it even if not all OK)
        private static bool process_file(string xmlfile)
        {
            XmlReader reader = null;
            iAsyncSendData iasd = new iAsyncSendData();
            iPostVar xtra_pv = null;
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // Fragment conformance and skipping whitespace and comments let the loop see only
                // the elements of the serialized iAsyncSendData.
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                reader = XmlReader.Create(xmlfile, settings);

                while (reader.Read())
                {
                    // ReadString consumes an element's text, so only start elements are
                    // dispatched; unlisted names, such as the pvar wrapper and creDayTime, are
                    // passed over.
                    if (!reader.IsStartElement())
                    {
                        continue;
                    }
                    switch (reader.Name)
                    {
                        case "localid": iasd.localid = Convert.ToInt32(reader.ReadString()); break;
                        case "url": iasd.url = reader.ReadString(); break;
                        case "todo": iasd.todo = Convert.ToInt32(reader.ReadString()); break;
                        case "iPostVar":
                            // Each iPostVar start flushes the pair built since the previous one,
                            // and the last pair is flushed after the loop. Whichever of pkey or
                            // pval comes first starts a pair, and a repeated one overwrites.
                            if (xtra_pv != null)
                            {
                                iasd.pvarListAdd(xtra_pv); xtra_pv = null;
                            }
                            break;
                        case "pkey":
                            if (xtra_pv == null)
                            {
                                xtra_pv = new iPostVar(reader.ReadString(), ""); break;
                            }
                            xtra_pv.pkey = reader.ReadString(); break;
                        case "pval":
                            if (xtra_pv == null)
                            {
                                xtra_pv = new iPostVar("", reader.ReadString()); break;
                            }
                            xtra_pv.pval = reader.ReadString(); break;
                        default: break;
                    }
                }
                reader.Close();
                reader = null;
                if (xtra_pv != null)
                {
                    iasd.pvarListAdd(xtra_pv); xtra_pv = null;
                }

                NameValueCollection nvc = new NameValueCollection();
                int i;
                int li = iasd.pvar.Length;
                for (i = 0; i < li; i++)
                {
                    // NameValueCollection.Add keeps repeated keys by joining their values with
                    // commas.
                    nvc.Add(iasd.pvar[i].pkey, iasd.pvar[i].pval);
                }

                // Do the work and cleanup
                iFormSend ifs = new iFormSend(iasd.url, nvc);
                string result;
                // A null reply leaves the file for a later pass; any other reply, even one without
                // a new order id, deletes it.
                if ((result = ifs.ExecuteStr()) != null)
                {
                    int neworderid = -1;
                    // neworderid stays -1 unless process_ordRet sets it; only a positive value is
                    // recorded for the local order.
                    Master.process_ordRet(result, ref neworderid);
                    if (neworderid > 0)
                    {
                        Master.update_orderidEx(iasd.localid, neworderid);
                    }
                    File.Delete(xmlfile);
                    return true;
                }
                return false;
            }
            catch
            {
                // Any failure, including malformed XML or a failed post, leaves the file in place.
                return false;
            }
            finally
            {
                // The reader is closed here only when an exception came before the close above.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }
	} // class iAsyncProc
}
