/*
 * A full-screen keypad form that takes one entry step at a time, chosen by the level property:
 * waiter id and password, table code, quantity, cash payment, room, commander id and password,
 * total discount percentage, or a target table. Each key press edits the input property. Its
 * setter redraws the display and, at the payment step, recomputes the change. The OK handler
 * checks or stores input for the current level against the SQL Server CE database through Master,
 * then advances level, stays, or closes the form with ok set. Callers set level before showing the
 * form and read ok, dvalue and the other public fields afterwards.
 */
namespace com.bratanix
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using System.Data.SqlServerCe;
    using OpenNETCF.Media;

    public class FormKeypad : Form
    {
        private Label labelInput;

        private OpenNETCF.Windows.Forms.Button2 Button2Can;

        private OpenNETCF.Windows.Forms.Button2 Button21;

        private OpenNETCF.Windows.Forms.Button2 Button22;

        private OpenNETCF.Windows.Forms.Button2 Button23;

        private OpenNETCF.Windows.Forms.Button2 Button24;

        private OpenNETCF.Windows.Forms.Button2 Button25;

        private OpenNETCF.Windows.Forms.Button2 Button26;

        private OpenNETCF.Windows.Forms.Button2 Button27;

        private OpenNETCF.Windows.Forms.Button2 Button28;

        private OpenNETCF.Windows.Forms.Button2 Button29;

        private OpenNETCF.Windows.Forms.Button2 Button20;

        private OpenNETCF.Windows.Forms.Button2 Button2Pt;

        public OpenNETCF.Windows.Forms.Button2 Button2Ok;

        private OpenNETCF.Windows.Forms.Button2 Button2C;

        public Label label1;

        /// <summary>
        /// Backing store for input. The constructor sets it to an empty string before any key
        /// handler appends to it or the setter reads its Length.
        /// </summary>
        private string _input;

        /// <summary>
        /// Hold the id and password typed at levels 0 and 1, or at 6 and 7. login_ok passes them as
        /// query parameters.
        /// </summary>
        public string userId;

        public string password;

        /// <summary>
        /// Numeric result of levels 3, 4 and 8, and of the pay-all and Χ/Π paths. The caller reads
        /// it after the form closes with ok true.
        /// </summary>
        public double dvalue;

        /// <summary>
        /// Set true just before base.Close on each accepting path. The constructor and the Load
        /// handler reset it to false, so a cancelled form reports false.
        /// </summary>
        public bool ok;

        private OpenNETCF.Windows.Forms.Button2 Button2T;

        private Panel panel1;

        private Panel panel2;

        private Label label2;

        private Label label3;

        private Label label4;

        private OpenNETCF.Windows.Forms.Button2 Button2C2;

        private OpenNETCF.Windows.Forms.Button2 Button2All;

        private Label labelResta;

        private Label labelValue;

        private OpenNETCF.Windows.Forms.Button2 Button2Abc;

        /// <summary>
        /// Which labels the ten character keys show. 0 is the digit page and 1 to 5 are the letter
        /// and symbol pages in set_ButtonLabels. The abc key advances it, and the separator key
        /// sets it back to 0.
        /// </summary>
        private int buttonShowState;

        /// <summary>
        /// Current entry step, which ButtonOk_Click reads directly. Assign it through the level
        /// property so the panel, caption and key states follow.
        /// </summary>
        private int _level;

        /// <summary>
        /// When true, the room step also asks for a price list through get_pricelist. Setting level
        /// to 5 turns it back on, so a caller that wants to skip the price list must clear it after
        /// setting level.
        /// </summary>
        public bool needPrlist;

        /// <summary>
        /// Sizes the form to the whole primary screen and starts it at level 0 with an empty input.
        /// </summary>
        public FormKeypad()
        {
            this.InitializeComponent();
            base.Width = Screen.PrimaryScreen.Bounds.Width;
            base.Height = Screen.PrimaryScreen.Bounds.Height;
            this.labelInput.BackColor = Color.DeepSkyBlue;
            this.ok = false;
            this.level = 0;
            this.input = "";
            this.needPrlist = true;
            this.panel1.Hide();
            this.panel2.Hide();
            // The designer places panel2 at x 320. Moving it to x 0 makes it share the top
            // 96-pixel band with panel1, and show_panel1 and show_panel2 switch between the two.
            this.panel2.Left = 0;
            this.buttonShowState = 0;
            // In training mode the cancel key is drawn yellow instead of its designer blue.
            if (Master.training)
            {
                this.Button2Can.BackColor = Color.Yellow;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a 96-pixel top band holding panel1 (caption, input, T and C keys) or
        /// panel2 (value, cash, change, all and C keys), over a grid of 64 by 48 keys. Keys 1 to 5
        /// sit at y 96, keys 6 to 0 at y 144, and abc, OK, separator and cancel at y 192. All ten
        /// character keys share ButtonKey_Click, which types whatever text the key currently shows.
        /// Both C keys share Button2C_Click.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormKeypad));
            this.label1 = new Label();
            this.labelInput = new Label();
            this.Button2Can = new OpenNETCF.Windows.Forms.Button2();
            this.Button21 = new OpenNETCF.Windows.Forms.Button2();
            this.Button22 = new OpenNETCF.Windows.Forms.Button2();
            this.Button23 = new OpenNETCF.Windows.Forms.Button2();
            this.Button24 = new OpenNETCF.Windows.Forms.Button2();
            this.Button25 = new OpenNETCF.Windows.Forms.Button2();
            this.Button26 = new OpenNETCF.Windows.Forms.Button2();
            this.Button27 = new OpenNETCF.Windows.Forms.Button2();
            this.Button28 = new OpenNETCF.Windows.Forms.Button2();
            this.Button29 = new OpenNETCF.Windows.Forms.Button2();
            this.Button20 = new OpenNETCF.Windows.Forms.Button2();
            this.Button2Pt = new OpenNETCF.Windows.Forms.Button2();
            this.Button2Ok = new OpenNETCF.Windows.Forms.Button2();
            this.Button2C = new OpenNETCF.Windows.Forms.Button2();
            this.Button2T = new OpenNETCF.Windows.Forms.Button2();
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.Button2All = new OpenNETCF.Windows.Forms.Button2();
            this.Button2C2 = new OpenNETCF.Windows.Forms.Button2();
            this.labelResta = new Label();
            this.labelValue = new Label();
            this.label4 = new Label();
            this.label3 = new Label();
            this.label2 = new Label();
            this.Button2Abc = new OpenNETCF.Windows.Forms.Button2();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            base.SuspendLayout();
            this.label1.Font = new Font("Microsoft Sans Serif", 14f, FontStyle.Regular);
            this.label1.ForeColor = Color.DarkBlue;
            this.label1.Location = new Point(3, 8);
            this.label1.Name = "label1";
            this.label1.Size = new Size(317, 24);
            this.label1.Text = "Σερβιτόρος";
            this.labelInput.Font = new Font("Microsoft Sans Serif", 14f, FontStyle.Bold);
            this.labelInput.ForeColor = Color.Black;
            this.labelInput.Location = new Point(8, 56);
            this.labelInput.Name = "labelInput";
            this.labelInput.Size = new Size(128, 24);
            this.Button2Can.BackColor = Color.FromArgb(16, 82, 181);
            this.Button2Can.BorderStyle = BorderStyle.Fixed3D;
            this.Button2Can.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button2Can.ForeColor = Color.Black;
            this.Button2Can.Image = (Image)resources.GetObject("Button2Can.Image");
            this.Button2Can.ImageIndex = -1;
            this.Button2Can.ImageList = null;
            this.Button2Can.Location = new Point(256, 192);
            this.Button2Can.Name = "Button2Can";
            this.Button2Can.Size = new Size(64, 48);
            this.Button2Can.TabIndex = 15;
            this.Button2Can.Click += new EventHandler(this.Button2Can_Click);
            this.Button21.BackColor = Color.WhiteSmoke;
            this.Button21.BorderStyle = BorderStyle.Fixed3D;
            this.Button21.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button21.ForeColor = SystemColors.ControlText;
            this.Button21.ImageIndex = -1;
            this.Button21.ImageList = null;
            this.Button21.Location = new Point(0, 96);
            this.Button21.Name = "Button21";
            this.Button21.Size = new Size(64, 48);
            this.Button21.TabIndex = 14;
            this.Button21.Text = "1";
            this.Button21.Click += new EventHandler(this.ButtonKey_Click);
            this.Button22.BackColor = Color.WhiteSmoke;
            this.Button22.BorderStyle = BorderStyle.Fixed3D;
            this.Button22.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button22.ForeColor = SystemColors.ControlText;
            this.Button22.ImageIndex = -1;
            this.Button22.ImageList = null;
            this.Button22.Location = new Point(64, 96);
            this.Button22.Name = "Button22";
            this.Button22.Size = new Size(64, 48);
            this.Button22.TabIndex = 13;
            this.Button22.Text = "2";
            this.Button22.Click += new EventHandler(this.ButtonKey_Click);
            this.Button23.BackColor = Color.WhiteSmoke;
            this.Button23.BorderStyle = BorderStyle.Fixed3D;
            this.Button23.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button23.ForeColor = SystemColors.ControlText;
            this.Button23.ImageIndex = -1;
            this.Button23.ImageList = null;
            this.Button23.Location = new Point(128, 96);
            this.Button23.Name = "Button23";
            this.Button23.Size = new Size(64, 48);
            this.Button23.TabIndex = 12;
            this.Button23.Text = "3";
            this.Button23.Click += new EventHandler(this.ButtonKey_Click);
            this.Button24.BackColor = Color.WhiteSmoke;
            this.Button24.BorderStyle = BorderStyle.Fixed3D;
            this.Button24.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button24.ForeColor = SystemColors.ControlText;
            this.Button24.ImageIndex = -1;
            this.Button24.ImageList = null;
            this.Button24.Location = new Point(192, 96);
            this.Button24.Name = "Button24";
            this.Button24.Size = new Size(64, 48);
            this.Button24.TabIndex = 11;
            this.Button24.Text = "4";
            this.Button24.Click += new EventHandler(this.ButtonKey_Click);
            this.Button25.BackColor = Color.WhiteSmoke;
            this.Button25.BorderStyle = BorderStyle.Fixed3D;
            this.Button25.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button25.ForeColor = SystemColors.ControlText;
            this.Button25.ImageIndex = -1;
            this.Button25.ImageList = null;
            this.Button25.Location = new Point(256, 96);
            this.Button25.Name = "Button25";
            this.Button25.Size = new Size(64, 48);
            this.Button25.TabIndex = 10;
            this.Button25.Text = "5";
            this.Button25.Click += new EventHandler(this.ButtonKey_Click);
            this.Button26.BackColor = Color.WhiteSmoke;
            this.Button26.BorderStyle = BorderStyle.Fixed3D;
            this.Button26.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button26.ForeColor = SystemColors.ControlText;
            this.Button26.ImageIndex = -1;
            this.Button26.ImageList = null;
            this.Button26.Location = new Point(0, 144);
            this.Button26.Name = "Button26";
            this.Button26.Size = new Size(64, 48);
            this.Button26.TabIndex = 9;
            this.Button26.Text = "6";
            this.Button26.Click += new EventHandler(this.ButtonKey_Click);
            this.Button27.BackColor = Color.WhiteSmoke;
            this.Button27.BorderStyle = BorderStyle.Fixed3D;
            this.Button27.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button27.ForeColor = SystemColors.ControlText;
            this.Button27.ImageIndex = -1;
            this.Button27.ImageList = null;
            this.Button27.Location = new Point(64, 144);
            this.Button27.Name = "Button27";
            this.Button27.Size = new Size(64, 48);
            this.Button27.TabIndex = 8;
            this.Button27.Text = "7";
            this.Button27.Click += new EventHandler(this.ButtonKey_Click);
            this.Button28.BackColor = Color.WhiteSmoke;
            this.Button28.BorderStyle = BorderStyle.Fixed3D;
            this.Button28.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button28.ForeColor = SystemColors.ControlText;
            this.Button28.ImageIndex = -1;
            this.Button28.ImageList = null;
            this.Button28.Location = new Point(128, 144);
            this.Button28.Name = "Button28";
            this.Button28.Size = new Size(64, 48);
            this.Button28.TabIndex = 7;
            this.Button28.Text = "8";
            this.Button28.Click += new EventHandler(this.ButtonKey_Click);
            this.Button29.BackColor = Color.WhiteSmoke;
            this.Button29.BorderStyle = BorderStyle.Fixed3D;
            this.Button29.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button29.ForeColor = SystemColors.ControlText;
            this.Button29.ImageIndex = -1;
            this.Button29.ImageList = null;
            this.Button29.Location = new Point(192, 144);
            this.Button29.Name = "Button29";
            this.Button29.Size = new Size(64, 48);
            this.Button29.TabIndex = 6;
            this.Button29.Text = "9";
            this.Button29.Click += new EventHandler(this.ButtonKey_Click);
            this.Button20.BackColor = Color.WhiteSmoke;
            this.Button20.BorderStyle = BorderStyle.Fixed3D;
            this.Button20.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button20.ForeColor = SystemColors.ControlText;
            this.Button20.ImageIndex = -1;
            this.Button20.ImageList = null;
            this.Button20.Location = new Point(256, 144);
            this.Button20.Name = "Button20";
            this.Button20.Size = new Size(64, 48);
            this.Button20.TabIndex = 5;
            this.Button20.Text = "0";
            this.Button20.Click += new EventHandler(this.ButtonKey_Click);
            this.Button2Pt.BackColor = Color.WhiteSmoke;
            this.Button2Pt.BorderStyle = BorderStyle.Fixed3D;
            this.Button2Pt.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button2Pt.ForeColor = SystemColors.ControlText;
            this.Button2Pt.ImageIndex = -1;
            this.Button2Pt.ImageList = null;
            this.Button2Pt.Location = new Point(192, 192);
            this.Button2Pt.Name = "Button2Pt";
            this.Button2Pt.Size = new Size(64, 48);
            this.Button2Pt.TabIndex = 4;
            this.Button2Pt.Text = ",";
            this.Button2Pt.Click += new EventHandler(this.Button2Pt_Click);
            this.Button2Ok.BackColor = Color.WhiteSmoke;
            this.Button2Ok.BorderStyle = BorderStyle.Fixed3D;
            this.Button2Ok.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button2Ok.ForeColor = SystemColors.ControlText;
            this.Button2Ok.ImageIndex = -1;
            this.Button2Ok.ImageList = null;
            this.Button2Ok.Location = new Point(64, 192);
            this.Button2Ok.Name = "Button2Ok";
            this.Button2Ok.Size = new Size(128, 48);
            this.Button2Ok.TabIndex = 3;
            this.Button2Ok.Text = "OK";
            this.Button2Ok.Click += new EventHandler(this.ButtonOk_Click);
            this.Button2C.BackColor = Color.WhiteSmoke;
            this.Button2C.BorderStyle = BorderStyle.Fixed3D;
            this.Button2C.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button2C.ForeColor = Color.Red;
            this.Button2C.ImageIndex = -1;
            this.Button2C.ImageList = null;
            this.Button2C.Location = new Point(256, 48);
            this.Button2C.Name = "Button2C";
            this.Button2C.Size = new Size(64, 48);
            this.Button2C.TabIndex = 2;
            this.Button2C.Text = "C";
            this.Button2C.Click += new EventHandler(this.Button2C_Click);
            this.Button2T.BackColor = Color.WhiteSmoke;
            this.Button2T.BorderStyle = BorderStyle.Fixed3D;
            this.Button2T.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button2T.ForeColor = SystemColors.ControlText;
            this.Button2T.ImageIndex = -1;
            this.Button2T.ImageList = null;
            this.Button2T.Location = new Point(192, 48);
            this.Button2T.Name = "Button2T";
            this.Button2T.Size = new Size(64, 48);
            this.Button2T.TabIndex = 3;
            this.Button2T.Text = "T";
            this.Button2T.Click += new EventHandler(this.Button2T_Click);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.labelInput);
            this.panel1.Controls.Add(this.Button2C);
            this.panel1.Controls.Add(this.Button2T);
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(320, 96);
            this.panel2.Controls.Add(this.Button2All);
            this.panel2.Controls.Add(this.Button2C2);
            this.panel2.Controls.Add(this.labelResta);
            this.panel2.Controls.Add(this.labelValue);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Location = new Point(320, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(320, 96);
            this.Button2All.BackColor = Color.WhiteSmoke;
            this.Button2All.BorderStyle = BorderStyle.Fixed3D;
            this.Button2All.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button2All.ForeColor = SystemColors.ControlText;
            this.Button2All.ImageIndex = -1;
            this.Button2All.ImageList = null;
            this.Button2All.Location = new Point(256, 0);
            this.Button2All.Name = "Button2All";
            this.Button2All.Size = new Size(64, 48);
            this.Button2All.TabIndex = 0;
            this.Button2All.Text = "Ολα";
            this.Button2All.Click += new EventHandler(this.Button2All_Click);
            this.Button2C2.BackColor = Color.WhiteSmoke;
            this.Button2C2.BorderStyle = BorderStyle.Fixed3D;
            this.Button2C2.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button2C2.ForeColor = Color.Red;
            this.Button2C2.ImageIndex = -1;
            this.Button2C2.ImageList = null;
            this.Button2C2.Location = new Point(256, 48);
            this.Button2C2.Name = "Button2C2";
            this.Button2C2.Size = new Size(64, 48);
            this.Button2C2.TabIndex = 1;
            this.Button2C2.Text = "C";
            this.Button2C2.Click += new EventHandler(this.Button2C_Click);
            this.labelResta.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold);
            this.labelResta.Location = new Point(120, 72);
            this.labelResta.Name = "labelResta";
            this.labelResta.Size = new Size(100, 20);
            this.labelValue.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold);
            this.labelValue.Location = new Point(120, 8);
            this.labelValue.Name = "labelValue";
            this.labelValue.Size = new Size(100, 20);
            this.label4.Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Bold);
            this.label4.ForeColor = Color.DarkBlue;
            this.label4.Location = new Point(8, 72);
            this.label4.Name = "label4";
            this.label4.Size = new Size(100, 20);
            this.label4.Text = "Υπόλοιπο";
            this.label3.Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Bold);
            this.label3.ForeColor = Color.DarkBlue;
            this.label3.Location = new Point(8, 40);
            this.label3.Name = "label3";
            this.label3.Size = new Size(100, 20);
            this.label3.Text = "Μετρητά";
            this.label2.Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Bold);
            this.label2.ForeColor = Color.DarkBlue;
            this.label2.Location = new Point(8, 8);
            this.label2.Name = "label2";
            this.label2.Size = new Size(100, 20);
            this.label2.Text = "Αξία";
            this.Button2Abc.BackColor = Color.DarkGray;
            this.Button2Abc.BorderStyle = BorderStyle.Fixed3D;
            this.Button2Abc.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.Button2Abc.ForeColor = Color.Black;
            this.Button2Abc.ImageIndex = -1;
            this.Button2Abc.ImageList = null;
            this.Button2Abc.Location = new Point(0, 192);
            this.Button2Abc.Name = "Button2Abc";
            this.Button2Abc.Size = new Size(64, 48);
            this.Button2Abc.TabIndex = 0;
            this.Button2Abc.Text = "abc";
            this.Button2Abc.Click += new EventHandler(this.Button2Abc_Click);
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            base.ClientSize = new Size(650, 237);
            base.ControlBox = false;
            base.Controls.Add(this.Button2Abc);
            base.Controls.Add(this.panel2);
            base.Controls.Add(this.panel1);
            base.Controls.Add(this.Button2Ok);
            base.Controls.Add(this.Button2Pt);
            base.Controls.Add(this.Button20);
            base.Controls.Add(this.Button29);
            base.Controls.Add(this.Button28);
            base.Controls.Add(this.Button27);
            base.Controls.Add(this.Button26);
            base.Controls.Add(this.Button25);
            base.Controls.Add(this.Button24);
            base.Controls.Add(this.Button23);
            base.Controls.Add(this.Button22);
            base.Controls.Add(this.Button21);
            base.Controls.Add(this.Button2Can);
            base.FormBorderStyle = FormBorderStyle.None;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "FormKeypad";
            this.Text = "ORDER Plus CE2";
            base.Load += new EventHandler(this.FormKeypad_Load);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Resets ok when the form loads, so ok turns true only through an accepting path taken
        /// during this showing.
        /// </summary>
        private void FormKeypad_Load(object sender, EventArgs e)
        {
            this.ok = false;
        }

        /// <summary>
        /// Cancel depends on the step. Levels 0, 3 to 6, 8 and 23 close the form with ok still
        /// false. The commander password step goes back to the commander id. The waiter password
        /// and table steps, and any unlisted level, restart at the waiter id. Example: at level 2
        /// with input 12, cancel clears the input and shows the waiter caption again.
        /// </summary>
        private void Button2Can_Click(object sender, EventArgs e)
        {
            switch (this.level)
            {
                case 0:
                case 3:
                case 4:
                case 5:
                case 6:
                case 8:
                    {
                        base.Close();
                        return;
                    }
                case 7:
                    {
                        this.input = "";
                        this.level = 6;
                        return;
                    }
                case 1:
                    {
                        break;
                    }
                case 2:
                    {
                        break;
                    }
                // Level 23 closes like the listed levels; every other unlisted value falls through
                // to the restart below.
                default:
                    {
                        if (this.level != 23)
                        {
                            break;
                        }
                        base.Close();
                        return;
                    }
            }
            // Input is cleared while the old level is still set. Level 0 then restores panel1 with
            // the waiter caption.
            this.input = "";
            this.level = 0;
        }

        /// <summary>
        /// Appends the pressed key's current label, so the same button types a digit, a letter or a
        /// symbol depending on the page chosen by set_ButtonLabels. The Spc label, compared
        /// case-insensitively, becomes a real space.
        /// </summary>
        private void ButtonKey_Click(object sender, EventArgs e)
        {
            string key = ((OpenNETCF.Windows.Forms.Button2)sender).Text;
            if (string.Compare(key, "Spc", true) == 0)
            {
                this.input = this.input + " ";
            }
            else if (key != "~")
            {
                this.input = this.input + key;
            }
            // When the abc key is disabled, a leading zero is dropped once a second character
            // arrives. This applies at quantity and discount, and at the table steps when
            // abc_customer is off. Example: input 0 then 5 gives 05, trimmed to 5; a lone 0 is
            // kept.
            if (!this.Button2Abc.Enabled && this.input.Length >= 2 && this.input[0] == '0')
            {
                this.input = this.input.Substring(1);
            }
        }

        /// <summary>
        /// On the digit page this key appends the current culture's decimal separator, which
        /// double.Parse in the OK handler also uses. On a letter page it acts as the 123 key and
        /// switches back to digits without typing anything.
        /// </summary>
        private void Button2Pt_Click(object sender, EventArgs e)
        {
            if (this.buttonShowState == 0)
            {
                this.input = this.input + NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                return;
            }
            this.buttonShowState = 0;
            this.set_ButtonLabels();
        }

        /// <summary>
        /// Shared by both C keys. Clearing goes through the input setter, so at level 4 an empty
        /// input shows Error and disables OK while vPay is positive.
        /// </summary>
        private void Button2C_Click(object sender, EventArgs e)
        {
            this.input = "";
        }

        /// <summary>
        /// Accepts the typed table code when exactly one ishop_mbr row has LOGIN equal to the
        /// trimmed input. A missing connection or command returns false without a message. A count
        /// of 0 or more than 1 shows the wrong-table-code message and clears input for another try.
        /// </summary>
        private bool table_code_ok()
        {
            Master.connect();
            if (!Master.connected)
            {
                return false;
            }
            SqlCeCommand cmd = Master.createCommand();
            if (cmd == null)
            {
                return false;
            }
            cmd.CommandText = "SELECT COUNT(*) FROM ishop_mbr WHERE LOGIN=@p1";
            cmd.Parameters.Add(new SqlCeParameter("@p1", this.input.Trim()));
            int count = (int)Master.executeScalar(cmd, 0);
            cmd.Dispose();
            if (count == 1)
            {
                return true;
            }
            Master.ShowMessage("Λάθος κωδικός τραπεζιού!");
            this.input = "";
            return false;
        }

        /// <summary>
        /// Loads three settings from agent_main into Master. A PVALUE that does not convert to an
        /// integer falls back per setting: rounding delta 2, calculation method 0 (so isFiloxenia
        /// is off), and abc_customer false. A setting with no row leaves its Master value
        /// unchanged. A failing query is shown in a message box.
        /// </summary>
        private void read_agent_main()
        {
            Master.connect();
            int pvalue;
            SqlCeCommand cmd = Master.createCommand();
            cmd.CommandText = "SELECT PNAME, PVALUE FROM agent_main WHERE PNAME IN ('DELTA_ROUNDUP', 'VALUECALCMETHOD', 'ABC_CUSTOMER') ";
            try
            {
                SqlCeDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    string pname = reader["PNAME"].ToString();
                    switch (pname)
                    {
                        case "DELTA_ROUNDUP":
                            try
                            {
                                Master.delta_roundup = Convert.ToInt32(reader["PVALUE"]);
                            }
                            catch
                            {
                                Master.delta_roundup = 2;
                            }
                            break;
                        case "VALUECALCMETHOD":
                            try
                            {
                                pvalue = Convert.ToInt32(reader["PVALUE"]);
                            }
                            catch
                            {
                                pvalue = 0;
                            }
                            // Method value 1 turns isFiloxenia on; any other number, including the
                            // fallback 0, turns it off.
                            Master.isFiloxenia = (pvalue == 1);
                            break;
                        case "ABC_CUSTOMER":
                            try
                            {
                                pvalue = Convert.ToInt32(reader["PVALUE"]);
                                // Any positive value enables abc_customer, which the level setter
                                // uses to enable the abc key at levels 2 and 23.
                                Master.abc_customer = (pvalue > 0);
                            }
                            catch
                            {
                                Master.abc_customer = false;
                            }
                            break;
                    }
                }
                reader.Close();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            cmd.Dispose();
        }

        /// <summary>
        /// Reads the seasonal price delta for today. The query keeps seasons whose FROMDAY to
        /// TILLDAY range contains the current date and sorts the latest-starting season first. A
        /// value that fails to convert sets delta to 0.
        /// </summary>
        private void read_delta()
        {
            Master.connect();
            SqlCeCommand cmd = Master.createCommand();
            cmd.CommandText = "SELECT DELTA FROM ishop_priseason WHERE FROMDAY<=GETDATE() AND TILLDAY>=GETDATE() ORDER BY FROMDAY DESC";
            try
            {
                Master.delta = Convert.ToDouble(Master.executeScalar(cmd, 0.0));
            }
            catch
            {
                Master.delta = 0.0;
            }
            cmd.Dispose();
        }

        /// <summary>
        /// Loads per-reseller preferences filtered on Master.reselId, so login_ok must set reselId
        /// before calling this. Each PVALUE is first converted to an integer, and a failure gives
        /// 0. Convert.ToBoolean on that integer turns any non-zero value into true and 0 into
        /// false.
        /// </summary>
        private void read_reselpref()
        {
            Master.connect();
            int pvalue;
            SqlCeCommand cmd = Master.createCommand();
            cmd.CommandText = string.Format("SELECT PNAME, PVALUE FROM reselpref WHERE RESELID={0}", Master.reselId);
            try
            {
                SqlCeDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        pvalue = Convert.ToInt32(reader["PVALUE"]);
                    }
                    catch
                    {
                        pvalue = 0;
                    }
                    string pname = reader["PNAME"].ToString();
                    if (pname != null)
                    {
                        // The nested tests act as a name-to-field lookup: each name is tried in
                        // turn, the first match assigns its Master field, and unknown names are
                        // ignored.
                        if (!(pname == "CE_ORDSEL"))
                        {
                            if (!(pname == "CE_REQUEST_ROOM"))
                            {
                                if (!(pname == "CE_TOTDISC_ON_ITEM"))
                                {
                                    if (!(pname == "CE_CTG_VIEWSEQ"))
                                    {
                                        if (!(pname == "CE_ITEM_VIEWSEQ"))
                                        {
                                            if (!(pname == "CE_ISSUE_MAKESEL"))
                                            {
                                                if (!(pname == "CE_ASYNCSEND"))
                                                {
                                                    if (!(pname == "CE_SPLIT_ORDER"))
                                                    {
                                                        if (!(pname == "CAN_REDEEM_OPEN"))
                                                        {
                                                            if (!(pname == "CAN_ISSUE_ORDER"))
                                                            {
                                                                if (!(pname == "CAN_REDEEM_ORDER"))
                                                                {
                                                                    if (!(pname == "CAN_CHARGE_ONTHEHOUSE"))
                                                                    {
                                                                        if (!(pname == "CAN_TREAT_ORDER"))
                                                                        {
                                                                            if (!(pname == "OTHER_RESELLER"))
                                                                            {
                                                                                if (!(pname == "BTN_CASH"))
                                                                                {
                                                                                    if (!(pname == "BTN_ISSUE_Z"))
                                                                                    {
                                                                                        if (!(pname == "BTN_MOVETABLE"))
                                                                                        {
                                                                                            if (!(pname == "ALLOWITEMPRI2"))
                                                                                            {
                                                                                                if (pname == "ALLOWTOTALDISC")
                                                                                                {
                                                                                                    Master.canSetTotDiscount = Convert.ToBoolean(pvalue);
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                Master.canChangePrice = Convert.ToBoolean(pvalue);
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            Master.btnMetafora = Convert.ToBoolean(pvalue);
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        Master.btnIssueZ = Convert.ToBoolean(pvalue);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    Master.btnCash = Convert.ToBoolean(pvalue);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                Master.otherReseller = Convert.ToBoolean(pvalue);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            Master.canTreatOrder = Convert.ToBoolean(pvalue);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        Master.canChargeOTH = Convert.ToBoolean(pvalue);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    Master.canRedeemOrder = Convert.ToBoolean(pvalue);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                Master.canIssueOrder = Convert.ToBoolean(pvalue);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            Master.allow_redeem_open = Convert.ToBoolean(pvalue);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Master.splitOrder = Convert.ToBoolean(pvalue);
                                                    }
                                                }
                                                else
                                                {
                                                    Master.asyncSend = Convert.ToBoolean(pvalue);
                                                }
                                            }
                                            else
                                            {
                                                Master.issueMakeSel = Convert.ToBoolean(pvalue);
                                            }
                                        }
                                        else
                                        {
                                            Master.itemViewSeq = pvalue;
                                        }
                                    }
                                    else
                                    {
                                        Master.ctgViewSeq = pvalue;
                                    }
                                }
                                else
                                {
                                    Master.totDiscOnItem = Convert.ToBoolean(pvalue);
                                }
                            }
                            else
                            {
                                // needAskForRoom, ctgViewSeq, itemViewSeq and ordSel keep the
                                // integer itself rather than a flag.
                                Master.needAskForRoom = pvalue;
                            }
                        }
                        else
                        {
                            Master.ordSel = pvalue;
                            // ordSel is clamped to at least 1: a stored 0, -3 or an unconvertible
                            // value becomes 1.
                            if (Master.ordSel < 1)
                            {
                                Master.ordSel = 1;
                            }
                        }
                    }
                }
                reader.Close();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            cmd.Dispose();
        }

        /// <summary>
        /// Checks userId and password against one reseller row. For the main login it makes the
        /// user the active reseller and loads its settings, and reselId must be set first because
        /// read_reselpref filters on it. For a commander login it records the commander id and
        /// password and leaves the reseller settings untouched.
        /// </summary>
        private bool login_ok(bool master_login)
        {
            Master.connect();
            if (!Master.connected)
            {
                return false;
            }
            SqlCeCommand cmd = Master.createCommand();
            if (cmd == null)
            {
                return false;
            }
            cmd.CommandText = "SELECT COUNT(*) FROM reseller WHERE RESELID=@p1 AND PASSWD=@p2";
            cmd.Parameters.Add(new SqlCeParameter("@p1", this.userId));
            cmd.Parameters.Add(new SqlCeParameter("@p2", this.password));
            int count = (int)Master.executeScalar(cmd, 0);
            cmd.Dispose();
            // Anything but exactly one matching row fails without a message here; ButtonOk_Click
            // reports it.
            if (count != 1)
            {
                return false;
            }
            if (master_login)
            {
                Master.reselId = int.Parse(this.userId);
                this.read_agent_main();
                this.read_reselpref();
                this.read_delta();
            }
            else
            {
                Master.commander = int.Parse(this.userId);
                Master.cmdPasswd = this.password;
            }
            return true;
        }

        /// <summary>
        /// Advances the entry step. Each case checks or stores input for the current level, then
        /// moves to the next level or closes with ok true. It switches on _level, but every level
        /// change goes through the property so the display follows.
        /// </summary>
        private void ButtonOk_Click(object sender, EventArgs e)
        {
            switch (this._level)
            {
                case 0:
                    {
                        // Input is cleared before moving to level 1, so the password display
                        // starts empty.
                        this.userId = this.input;
                        this.input = "";
                        this.level = 1;
                        return;
                    }
                case 1:
                    {
                        // The password is captured and input cleared while level is still 1, so
                        // the masked label is blank before the login query runs.
                        this.password = this.input;
                        this.input = "";
                        if (this.login_ok(true))
                        {
                            this.level = 2;
                            return;
                        }
                        // A failed waiter login restarts at the waiter id, not just the password.
                        Master.ShowMessage("Αποτυχία login!");
                        this.level = 0;
                        return;
                    }
                case 2:
                    {
                        if (this.table_code_ok())
                        {
                            // On success input is not cleared, so the accepted table code stays in
                            // input as well as in Master.login.
                            Master.login = this.input;
                            this.ok = true;
                            base.Close();
                            return;
                        }
                        return;
                    }
                case 3:
                case 4:
                    {
                        // Quantity and payment parse with the current culture. Text that does not
                        // parse, such as a lone separator, beeps and keeps the form open. At level
                        // 4 the OK key is disabled on entry and re-enabled by the input setter
                        // once the amount reaches vPay.
                        try
                        {
                            this.dvalue = double.Parse(this.input);
                            this.ok = true;
                            base.Close();
                            return;
                        }
                        catch
                        {
                            SystemSounds.Beep.Play();
                            return;
                        }
                    }
                case 5:
                    {
                        // The room is stored in Master before select_filo_data runs, because that
                        // method reads Master.room. A refusal clears the input for another try.
                        Master.room = this.input.Trim();
                        if (!this.select_filo_data())
                        {
                            this.input = "";
                            return;
                        }
                        this.ok = true;
                        base.Close();
                        return;
                    }
                case 6:
                    {
                        this.userId = this.input;
                        this.input = "";
                        this.level = 7;
                        return;
                    }
                case 7:
                    {
                        this.password = this.input;
                        this.input = "";
                        // The commander login passes master_login false. A failure returns to the
                        // commander id step, and the reseller settings stay as loaded.
                        if (!this.login_ok(false))
                        {
                            Master.ShowMessage("Αποτυχία login!");
                            this.level = 6;
                            return;
                        }
                        this.ok = true;
                        base.Close();
                        return;
                    }
                case 8:
                    {
                        // The discount percentage must parse and not exceed 100: 100 closes the
                        // form, while 150 beeps and stays open.
                        try
                        {
                            this.dvalue = double.Parse(this.input);
                            if (this.dvalue > 100.0)
                            {
                                SystemSounds.Beep.Play();
                                return;
                            }
                            this.ok = true;
                            base.Close();
                            return;
                        }
                        catch
                        {
                            SystemSounds.Beep.Play();
                            return;
                        }
                    }
                // Level 23 breaks out to the shared table-code check below, which closes on a
                // valid code without setting Master.login.
                case 23:
                    {
                        break;
                    }
                // At any other level OK does nothing.
                default:
                    {
                        return;
                    }
            }
            if (this.table_code_ok())
            {
                this.ok = true;
                base.Close();
            }
        }

        /// <summary>
        /// Picks a price list through a FormAccount at level 1. When refresh_pricelist yields
        /// exactly one row, that row's first column is parsed into Master.priceListEx without
        /// showing a dialog. With zero or several rows the dialog is shown, and its ok decides the
        /// result.
        /// </summary>
        public bool get_pricelist()
        {
            FormAccount formAccount = new FormAccount();
            formAccount.level = 1;
            formAccount.refresh_pricelist();
            bool result;
            if (formAccount.listView1.Items.Count == 1)
            {
                Master.priceListEx = System.Convert.ToInt32(formAccount.listView1.Items[0].SubItems[0].Text);
                result = true;
            }
            else
            {
                formAccount.ShowDialog();
                result = formAccount.ok;
            }
            formAccount.Dispose();
            GC.Collect();
            return result;
        }

        /// <summary>
        /// Completes the room step. An empty trimmed room asks whether to continue without a room
        /// number and, if the user agrees, clears Master.account. Otherwise a FormAccount at level
        /// 0 must end with ok. Either way the price-list step follows unless needPrlist was
        /// cleared.
        /// </summary>
        private bool select_filo_data()
        {
            if (Master.room == string.Empty)
            {
                if (!Master.ShowMessageYN("Δεν έχετε επιλέξει δωμάτιο.\r\nΣυνέχεια χωρίς αριθμό δωματίου;"))
                {
                    return false;
                }
                Master.account = "";
            }
            else
            {
                FormAccount formAccount = new FormAccount();
                formAccount.level = 0;
                formAccount.ShowDialog();
                bool chosen = formAccount.ok;
                formAccount.Dispose();
                GC.Collect();
                if (!chosen)
                {
                    return false;
                }
            }
            // With needPrlist false the price list is skipped and true returned; otherwise the
            // result of get_pricelist is returned.
            return !needPrlist || get_pricelist();
        }

        /// <summary>
        /// Resets Master.localid and shows the table list, filtered by the current login when
        /// thisone is true. It copies the dialog's ok but does not close this form; the caller
        /// decides that.
        /// </summary>
        public void ask_for_existing(bool thisone)
        {
            Master.localid = 0;
            FormTables ft = new FormTables();
            ft.filterLogin = thisone;
            ft.ShowDialog();
            if (ft.ok)
            {
                this.ok = true;
            }
            ft.Dispose();
            GC.Collect();
        }

        /// <summary>
        /// The T key at the table step opens the unfiltered table list. This form closes as
        /// accepted if Master.localid is non-zero after the dialog, so choosing nothing keeps the
        /// keypad open.
        /// </summary>
        private void Button2T_Click(object sender, EventArgs e)
        {
            Master.localid = 0;
            this.ask_for_existing(false);
            if (Master.localid != 0)
            {
                this.ok = true;
                base.Close();
            }
        }

        /// <summary>
        /// Pays the full amount: dvalue becomes Master.vPay and the form closes as accepted,
        /// skipping the cash entry and change check.
        /// </summary>
        private void Button2All_Click(object sender, EventArgs e)
        {
            this.dvalue = Master.vPay;
            this.ok = true;
            base.Close();
        }

        /// <summary>
        /// Relabels the ten character keys for the current buttonShowState. Each page is a string
        /// whose characters map in order to keys 1 to 9 then 0. For example, on page 1 key 1 shows
        /// @ and key 0 shows a space, displayed as Spc. A state outside 1 to 5 falls back to the
        /// digit page, and the separator key shows 123 while a letter page is active.
        /// </summary>
        private void set_ButtonLabels()
        {
            OpenNETCF.Windows.Forms.Button2[] keys = new OpenNETCF.Windows.Forms.Button2[]
            {
                this.Button21,
                this.Button22,
                this.Button23,
                this.Button24,
                this.Button25,
                this.Button26,
                this.Button27,
                this.Button28,
                this.Button29,
                this.Button20
            };
            if (this.buttonShowState == 0)
            {
                this.Button2Pt.BackColor = Color.DarkGray;
                this.Button2Pt.ForeColor = Color.Black;
                this.Button2Pt.Text = ",";
            }
            else
            {
                this.Button2Pt.BackColor = Color.DarkGray;
                this.Button2Pt.ForeColor = Color.Black;
                this.Button2Pt.Text = "123";
            }
            string labels;
            switch (this.buttonShowState)
            {
                default:
                    labels = "1234567890";
                    break;
                case 1:
                    labels = "@ADGJMPTW ";
                    break;
                case 2:
                    labels = "*BEHKNQUX/";
                    break;
                case 3:
                    labels = "+CFILORVY-";
                    break;
                case 4:
                    labels = "ΓΔΘΛΞΠΣΦΨΩ";
                    break;
                case 5:
                    labels = ".!$%:,S#Z;";
                    break;
            }
            // Every page string must hold at least ten characters, since indexes 0 to 9 are read.
            for (int i = 0; i < 10; i++)
            {
                if (labels.Substring(i, 1) == " ")
                {
                    keys[i].Text = "Spc";
                }
                else if (labels[i] == '~')
                {
                    keys[i].Text = "";
                }
                else
                {
                    keys[i].Text = labels.Substring(i, 1);
                }
            }
        }

        /// <summary>
        /// At the payment step this key, relabelled Χ/Π, opens a FormAccount at level 2. If that
        /// dialog succeeds with a non-zero Master.payMethod, the full vPay is accepted. At other
        /// steps it advances the letter page from 1 to 5 and wraps 5 back to 1; the digit page
        /// returns through the separator key or a level change.
        /// </summary>
        private void Button2Abc_Click(object sender, EventArgs e)
        {
            if (this.level == 4)
            {
                FormAccount formAccount = new FormAccount();
                formAccount.level = 2;
                formAccount.ShowDialog();
                bool chosen = formAccount.ok;
                formAccount.Dispose();
                GC.Collect();
                if (chosen && Master.payMethod != 0)
                {
                    this.dvalue = Master.vPay;
                    this.ok = true;
                    base.Close();
                    return;
                }
            }
            else
            {
                this.buttonShowState++;
                if (this.buttonShowState > 5)
                {
                    this.buttonShowState = 1;
                }
                this.set_ButtonLabels();
            }
        }

        /// <summary>
        /// Shows the caption panel and moves labelInput into it, half the panel height below the
        /// caption. With label1 at y 8 and a panel height of 96, labelInput lands at y 56.
        /// </summary>
        private void show_panel1(string s1)
        {
            this.panel1.Visible = true;
            this.panel2.Visible = false;
            this.labelInput.Parent = this.panel1;
            this.labelInput.Location = new Point(this.label1.Left, this.label1.Top + this.panel1.Height / 2);
            this.label1.Text = s1;
        }

        /// <summary>
        /// Shows the payment panel and puts labelInput in the cash row. It takes x from labelValue
        /// (120) and y from label3 (40), between the value row at y 8 and the change row at y 72.
        /// </summary>
        private void show_panel2()
        {
            this.panel1.Visible = false;
            this.panel2.Visible = true;
            this.labelInput.Parent = this.panel2;
            this.labelInput.Location = new Point(this.labelValue.Left, this.label3.Top);
        }

        /// <summary>
        /// When Master.isFiloxenia is on and Master.gotFiloValue is off, the digit, separator, all
        /// and C keys are disabled. Payment then goes through the Χ/Π dialog or cancel.
        /// </summary>
        private void enableButtonsForFilo()
        {
            bool enabled;
            OpenNETCF.Windows.Forms.Button2[] buttons = new OpenNETCF.Windows.Forms.Button2[]
            {
                this.Button21,
                this.Button22,
                this.Button23,
                this.Button24,
                this.Button25,
                this.Button26,
                this.Button27,
                this.Button28,
                this.Button29,
                this.Button20,
                this.Button2Pt,
                this.Button2All,
                this.Button2C2
            };
            if (Master.isFiloxenia && !Master.gotFiloValue)
            {
                enabled = false;
            }
            else
            {
                enabled = true;
            }
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Enabled = enabled;
            }
        }

        /// <summary>
        /// Setting the level switches the form to that step. It picks the panel and caption, shows
        /// or hides the T key, enables or disables the abc key and, for numeric steps, forces the
        /// digit page. The Greek captions read: 0 waiter, 1 and 7 password, 2 table, 3 quantity, 5
        /// room, 6 the commander id, 8 total discount percent, 23 transfer to another table. Level
        /// 4 shows the payment panel instead, and an unlisted value only stores the number.
        /// </summary>
        public int level
        {
            get
            {
                return this._level;
            }
            set
            {
                this._level = value;
                switch (this.level)
                {
                    case 0:
                        this.show_panel1("Σερβιτόρος");
                        this.Button2Abc.Enabled = true;
                        this.Button2T.Visible = false;
                        return;
                    case 1:
                        this.show_panel1("Password");
                        this.Button2Abc.Enabled = true;
                        this.Button2T.Visible = false;
                        return;
                    case 2:
                        this.show_panel1("Τραπέζι");
                        // At the table step the abc key follows the ABC_CUSTOMER setting that
                        // read_agent_main loads during the main login.
                        this.Button2Abc.Enabled = Master.abc_customer;
                        this.Button2T.Visible = true;
                        return;
                    case 3:
                        this.show_panel1("Ποσότητα");
                        this.Button2Abc.Enabled = false;
                        this.Button2T.Visible = false;
                        this.buttonShowState = 0;
                        this.set_ButtonLabels();
                        return;
                    case 4:
                        // Payment starts with OK disabled and change 0. The value label shows vPay
                        // with two decimals, so 12.5 shows 12.50 with the culture's separator.
                        this.show_panel2();
                        this.Button2Abc.Text = "Χ/Π";
                        this.Button2Abc.Enabled = true;
                        this.Button2Ok.Enabled = false;
                        this.labelValue.Text = Master.vPay.ToString("F2");
                        this.labelResta.Text = "0";
                        this.buttonShowState = 0;
                        this.set_ButtonLabels();
                        this.enableButtonsForFilo();
                        return;
                    case 5:
                        this.show_panel1("Δωμάτιο");
                        this.Button2Abc.Enabled = true;
                        this.Button2T.Visible = false;
                        this.needPrlist = true;
                        return;
                    case 6:
                        this.show_panel1("Εντολέας");
                        this.Button2Abc.Enabled = true;
                        this.Button2T.Visible = false;
                        return;
                    case 7:
                        this.show_panel1("Password");
                        this.Button2Abc.Enabled = true;
                        this.Button2T.Visible = false;
                        return;
                    case 8:
                        this.show_panel1("Συνολική έκπτωση %");
                        this.Button2Abc.Enabled = false;
                        this.Button2T.Visible = false;
                        this.buttonShowState = 0;
                        this.set_ButtonLabels();
                        return;
                    case 23:
                        this.show_panel1("Μεταφορά σε άλλο τραπέζι");
                        this.Button2Abc.Enabled = Master.abc_customer;
                        this.Button2T.Visible = false;
                        this.buttonShowState = 0;
                        this.set_ButtonLabels();
                        return;
                }
            }
        }

        /// <summary>
        /// Every assignment refreshes the display. At the password levels 1 and 7 labelInput shows
        /// one asterisk per character; elsewhere it shows the raw text.
        /// </summary>
        public string input
        {
            get
            {
                return this._input;
            }
            set
            {
                this._input = value;
                if (this.level == 1 || this.level == 7)
                {
                    this.labelInput.Text = new string('*', this._input.Length);
                    return;
                }
                this.labelInput.Text = this._input;
                // At payment the typed cash is parsed and compared to vPay. With vPay 12.50, input
                // 20 shows change 7.50 and enables OK, while input 10 shows Error and disables it.
                if (this._level == 4)
                {
                    double amount;
                    try
                    {
                        amount = double.Parse(this._input);
                    }
                    catch
                    {
                        amount = 0.0;
                        // Text that fails to parse, including empty, is wiped and counted as 0.
                        // The backing field is reset directly so the setter is not entered again.
                        this.labelInput.Text = (this._input = "");
                    }
                    if (amount < Master.vPay)
                    {
                        this.labelResta.Text = "Error";
                        this.Button2Ok.Enabled = false;
                        return;
                    }
                    this.labelResta.Text = (amount - Master.vPay).ToString("F2");
                    this.Button2Ok.Enabled = true;
                }
            }
        }
    }
}
